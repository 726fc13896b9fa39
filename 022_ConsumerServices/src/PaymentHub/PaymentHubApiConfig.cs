/*
 * Supplies the app token and picks the payment hub API base address, depending on whether Sandbox
 * reports a sandbox run.
 */
using System;
using System.IO;
using CALVONO.Common;

namespace Consumer.Services.PaymentHub
{
    public static class PaymentHubApiConfig
    {
        public static string AppToken
            => "<PAYMENT_HUB_APP_TOKEN>";

        public static string GetApiUrl()
        {
            // In sandbox, the whole text of a config file under the user's local application data
            // folder is used as the address. Any read failure, such as a missing file, falls back
            // to the fixed sandbox address.
            if (Sandbox.IsSandbox)
            {
                try
                {
                    var key = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        @"CALVONO Tecnologia\CreateInstall",
                        "PaymentHubApi.config"
                    );

                    var option = File.ReadAllText(key);
                    return option;
                }
                catch (Exception)
                {
                    return "https://paymenthub-sandbox.api.example/api/v2";
                }
            }

            return "https://paymenthub.api.example/api/v2";
        }

    }
}
