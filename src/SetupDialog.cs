/*
 * Shows a dialog for editing two stored settings, the printer MAC address and the server domain,
 * both read from and written to VellaniaAppSetting. OnCreateDialog builds the view and fills the
 * fields from the saved values. Save writes both settings and recreates the activity so it reloads
 * with them, while Cancel only dismisses.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VELLANIA.Android;
using System;

public class SetupDialog : DialogFragment
{
    private const string PRODUCTION_DOMAIN = "https://www.service.example";
    private const string TEST_DOMAIN = "https://test.service.example";
    private Activity _activity;

    public static SetupDialog NewInstance(Activity activity)
    {
        return new SetupDialog(activity);
    }

    /// <summary>
    /// The activity is held so Save can recreate it. Android restores the fragment with the
    /// parameterless constructor; Save then recreates the activity that it is attached to.
    /// </summary>
    public SetupDialog(Activity activity)
    {
        _activity = activity;
    }

    public SetupDialog()
    {
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        var builder = new AlertDialog.Builder(Activity);
        var inflater = Activity.LayoutInflater;
        var dialogView = inflater.Inflate(Resource.Layout.Setup, null);
        if (dialogView != null)
        {
            builder.SetView(dialogView);
            var macAddTextbox = dialogView.FindViewById<EditText>(Resource.Id.macaddress);
            var savedMac = VELLANIA.Android.VellaniaAppSetting.GetSetting(VELLANIA.Android.VellaniaAppSetting.PRINTER_MAC_ADDRESS_KEY);
            // A missing MAC shows as an empty box rather than null.
            macAddTextbox.Text = string.IsNullOrEmpty(savedMac) ? "" : savedMac;

            //Setting the environment
            var savedEnv = VELLANIA.Android.VellaniaAppSetting.GetSetting(VELLANIA.Android.VellaniaAppSetting.ENVIRONMENT_DOMAIN_KEY);
            // Any saved domain other than the production one, whether the test domain or some
            // other value, selects the test button; when nothing is saved, the buttons keep the
            // state the layout defines.
            if(string.IsNullOrEmpty(savedEnv) == false && savedEnv.Equals(PRODUCTION_DOMAIN) == false)
            {
                var testRadioBtn = dialogView.FindViewById<RadioButton>(Resource.Id.testRadioButton);
                testRadioBtn.Checked = true;
            }
            
            var cancelBtn = dialogView.FindViewById<Button>(Resource.Id.cancelbutton);
            cancelBtn.Click += delegate { Dismiss(); };

            var saveBtn = dialogView.FindViewById<Button>(Resource.Id.savebutton);
            //Event onclick on that button
            saveBtn.Click += delegate
            {
                //Getting the updated data from the text box to save to the shared prefernces as setting value
                string updatedMac = macAddTextbox.Text;
                VELLANIA.Android.VellaniaAppSetting.SaveSetting(VELLANIA.Android.VellaniaAppSetting.PRINTER_MAC_ADDRESS_KEY, updatedMac);

                //Getting new environment
                var prodRadioBtn = dialogView.FindViewById<RadioButton>(Resource.Id.prodRadioButton);
                // Only the two fixed domains are ever written, so any other saved domain is
                // replaced with the test domain once Save is pressed with the production button
                // unchecked.
                if (prodRadioBtn.Checked)
                {
                    VELLANIA.Android.VellaniaAppSetting.SaveSetting(VELLANIA.Android.VellaniaAppSetting.ENVIRONMENT_DOMAIN_KEY, PRODUCTION_DOMAIN);
                }
                else
                {
                    VELLANIA.Android.VellaniaAppSetting.SaveSetting(VELLANIA.Android.VellaniaAppSetting.ENVIRONMENT_DOMAIN_KEY, TEST_DOMAIN);
                }
                //Update the application
                (_activity ?? Activity).Recreate();
                // Recreate has already been requested at this point; the recreated activity reads
                // the saved domain again during its startup.
                Dismiss();
            };




        }

        return builder.Create();
    }
}
