// The start: does the Android host's part and no more. It launches the app's main activity, then
// takes one user action a line (menu ID, type ID TEXT, click ID, open URL, quit) until end of input.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

var app = typeof(VELLANIA.Android.Resource).Assembly;
Activity.Start(app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));

string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    var words = line.Split(' ', 3);
    var screen = Dialog.Current?.ContentView ?? Activity.Current.ContentView;
    try
    {
        switch (words[0])
        {
            case "menu":
                var menu = new Menu();
                Activity.Current.OnCreateOptionsMenu(menu);
                Activity.Current.OnOptionsItemSelected(menu.Items.Single(i => i.ItemId == ResourceIdManager.GetId(app, "Id", words[1])));
                break;
            case "type":
                screen.FindViewById<TextView>(ResourceIdManager.GetId(app, "Id", words[1])).Text = words.Length > 2 ? words[2] : "";
                break;
            case "click":
                screen.FindViewById<View>(ResourceIdManager.GetId(app, "Id", words[1])).PerformClick();
                break;
            case "open":
                Views(Activity.Current.ContentView).OfType<WebView>().First().LoadUrl(words[1]);
                break;
            default:
                Console.WriteLine("actions: menu ID | type ID TEXT | click ID | open URL | quit");
                break;
        }
    }
    catch (Exception e) when (e is InvalidOperationException || e is IndexOutOfRangeException || e is NullReferenceException)
    {
        Console.WriteLine("no such item on the screen: " + line);
    }
}

static View[] Views(View view) => new[] { view }.Concat((view as ViewGroup)?.Children.SelectMany(Views) ?? Enumerable.Empty<View>()).ToArray();
