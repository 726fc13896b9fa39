using System.Collections.Generic;
using System.Security.Claims;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Enumeradores;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Monta a identidade do usuário para o cookie de login. AppUserComanda lê estas claims.
  /// </summary>
  public static class IdentityHelper
  {
    /// <summary>The cookie authentication type of the sign-in.</summary>
    public const string TipoAutenticacao = "ApplicationCookie";

    public const string ClaimCodigoContato = "CodigoContato";

    /// <summary>
    /// Login as the name, the user code as identifier, the contact code and name, and one role per
    /// area the user may enter: ComandaMobile and SmartDelivery.
    /// </summary>
    public static ClaimsIdentity CriarIdentity(ConsumerContext db, USUARIOS usuario)
    {
      var claims = new List<Claim>
      {
        new Claim(ClaimTypes.Name, usuario.LOGIN ?? ""),
        new Claim(ClaimTypes.NameIdentifier, usuario.CODIGO.ToString()),
        new Claim(ClaimCodigoContato, usuario.CODIGOCONTATO.ToString()),
        new Claim(ClaimTypes.GivenName, usuario.CONTATOS?.NOME ?? usuario.LOGIN ?? "")
      };

      if (db.ACESSO.VerificaPermissao(usuario.CODIGO, Permissoes.AcessarComandaMobile, db))
        claims.Add(new Claim(ClaimTypes.Role, "ComandaMobile"));

      if (db.ACESSO.VerificaPermissao(usuario.CODIGO, Permissoes.AcessarSmartDelivery, db))
        claims.Add(new Claim(ClaimTypes.Role, "SmartDelivery"));

      return new ClaimsIdentity(claims, TipoAutenticacao, ClaimTypes.Name, ClaimTypes.Role);
    }
  }
}
