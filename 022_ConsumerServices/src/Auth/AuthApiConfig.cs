/*
 * Picks the authentication API settings. Outside sandbox mode it always returns the production
 * settings. In sandbox mode it first tries a JSON settings file in the user's local application
 * data folder, and only if that fails does it use the built-in sandbox address.
 */
using Consumer.Auth.Provider;
using CALVONO.Common;
using System;
using System.IO;

namespace Consumer.Services.Auth
{
  public static class AuthApiConfig
  {
    public static AuthSettings GetApiSettings()
    {
      if (Sandbox.IsSandbox)
      {
        // Da possiblidade de utilizar configurações de sandbox customizadas em Dev mode.

        try
        {
          var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
          var path = Path.Combine(folder, @"CALVONO Tecnologia\CreateInstall", @"MeldaNiaApiSettings.config");
          var content = File.ReadAllText(path);
          return Core.Json.JsonConverter.Deserialize<AuthSettings>(content);
        }
        catch (Exception)
        {
          return GetApiSettingsSandbox();
        }
      }

      return GetApiSettingsProduction();
    }

    private static AuthSettings GetApiSettingsSandbox()
    {
      var settings = new AuthSettings
      {
        AuthApiAddress = "https://auth-sandbox.authapi.example/api/v1",
      };
      return settings;
    }

    private static AuthSettings GetApiSettingsProduction()
    {
      var settings = new AuthSettings
      {
        AuthApiAddress = "https://auth.authapi.example/api/v1",
      };
      return settings;
    }

    private static AuthSettings GetApiSettingsBeta()
    {
      var settings = new AuthSettings
      {
        AuthApiAddress = "https://auth-beta.authapi.example/api/v1",
      };
      return settings;
    }
  }
}
