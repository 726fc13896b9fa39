using System;
using System.Linq;
using Consumer.Services.Financeiro;
using CALVONO.Consumer.Mobile.App_Code;
using Consumer.Utils.Extensions.Responses;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Helpers of the payments made on the Cielo LIO (SmartPOS) that hosts the app.
  /// </summary>
  public static class SmartPosHelper
  {
    /// <summary>
    /// The LIO tells the app, once, which payment method codes it takes (the PaymentMethodsLIO
    /// cookie, codes separated by commas or semicolons). No cookie means the app is not on a LIO.
    /// </summary>
    public static bool CurrentPaymentMethodIsAvaiableOnLIO(short formaPagamento, string paymentMethodsLio)
    {
      if (string.IsNullOrWhiteSpace(paymentMethodsLio))
        return false;

      return paymentMethodsLio
        .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
        .Any(p => short.TryParse(p.Trim(), out var codigo) && codigo == formaPagamento);
    }

    /// <summary>
    /// The card operator code for the brand the LIO returned, looked up by name as the TEF does
    /// (only the first word, created when missing). No brand gives null.
    /// </summary>
    public static short? ConverterCartaoParaInt(string bandeira)
    {
      if (string.IsNullOrWhiteSpace(bandeira))
        return null;

      var nome = bandeira.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0];
      using (var db = AppFacade.CriarContexto())
      {
        var response = new OperadoraCartaoService(AppFacade.Logger, db).RetornarCodigoOperadoraCartao(nome, true);
        response.ThrowWhenFalse();
        return response.Model;
      }
    }
  }
}
