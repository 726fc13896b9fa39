using System;
using System.Diagnostics;
using System.Linq;

namespace Consumer.Services.Assinatura
{
  public class AssinaturaValidacoes
  {
    private static readonly int[] idsMeldaNia = new[] { 8, 9, 10, 14, 15 };
    /// <summary>
    /// Push messages are allowed for plan ids 9, 10, 15 and 16. A null id is never allowed.
    /// </summary>
    public static bool PermiteEnviarPush(int? id)
    {
      return id is 9 or 10 or 15 or 16;
    }

    public static bool NaoTemMeldaniaOuBasico(int? id)
    {
      // True only for plan 14 or when there is no plan.
      return id is 14 or null;
    }

    public static bool PermiteUsarBotComGpt(int? id)
    {
      var isValid = id is 16;

      // Plan 8 is allowed only while a debugger is attached.
      if (Debugger.IsAttached && id == 8)
        isValid = true;

      return isValid;
    }

    /// <summary>
    /// Allowed only for the ids in idsMeldaNia. This excludes plan 16, which is the only plan
    /// PermiteUsarBotComGpt allows.
    /// </summary>
    public static bool PermiteUsarBotSemGpt(int? id)
    {
        var result = false;

        if(id is not null)      
            result = idsMeldaNia.Contains(id.Value);

        return result;
    }
  }
}
