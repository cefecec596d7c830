/*
 * Registers a device token with the backend's push service under a single template named
 * genericMessage, whose body wraps the $(messageParam) value in a data.message field. Registration
 * failures are logged and swallowed, so callers such as the token refresh service never see an
 * exception.
 */
using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;

namespace ConferenceSchedule.Droid
{
    public class AzureNotificationHubService
    {
        const string TAG = "AzureNotificationHubService";

        public static async Task RegisterAsync(Push push, string token)
        {
            try
            {
                JObject templates = new JObject();

                //Generic Template
                templates["genericMessage"] = new JObject
                {
                    ["body"] = "{\"data\":{\"message\":\"$(messageParam)\"}}"
                };

                await push.RegisterAsync(token, templates);
                Android.Util.Log.Info("Push Installation Id: ", push.InstallationId.ToString());
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(TAG, "Could not register with Notification Hub: " + ex.Message);
            }

        }
    }
}
