using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace VELLANIA.Android
{
    /// <summary>
    /// Wrapper over one private SharedPreferences file, VELLANIA_PREF, which holds all app settings
    /// as strings.
    /// </summary>
    public static class VellaniaAppSetting
    {
        public const string SHARED_PREFERENCE_KEY = "VELLANIA_PREF";
        public const string PRINTER_MAC_ADDRESS_KEY = "PrinterMacAddress";
        public const string ENVIRONMENT_DOMAIN_KEY = "AccessEnvironment";

        /// <summary>
        /// Returns null when the key is missing or reading fails. Callers treat null and empty
        /// alike.
        /// </summary>
        public static string GetSetting(string settingKey)
        {
            string settingValue = null;

            try
            {
                //Get application shared preference
                ISharedPreferences preference = global::Android.App.Application.Context.GetSharedPreferences(
                    SHARED_PREFERENCE_KEY, FileCreationMode.Private);
                //Get value based on the key...
                //Passing the null value as a default value to the GetString indicate that if the value is not available
                //then return null...otherwise, return the value from shared preference
                settingValue = preference.GetString(settingKey, null);
            }
            catch
            {
                //Do nothing..in the event of exception
            }
            //Returning null if the value of the key is not available
            return settingValue;
        }

        /// <summary>
        /// Returns false instead of throwing. No caller shown checks the result.
        /// </summary>
        public static bool SaveSetting(string settingKey, string settingValue)
        {
            try
            {
                //Get the shared preference as we did in the previous method

                ISharedPreferences preference = Application.Context.GetSharedPreferences(
                    SHARED_PREFERENCE_KEY, FileCreationMode.Private);
                //Set the variable for preference editor and put the key and value
                ISharedPreferencesEditor editor = preference.Edit();
                editor.PutString(settingKey, settingValue);
                // Commit writes synchronously, so a GetSetting right after it, as in the
                // activity's recreate, sees the new value.
                editor.Commit();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
