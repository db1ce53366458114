// The start: does the Android host's part and no more. It launches the app's main activity, then
// takes one user action a line (menu ID, type ID TEXT, click ID, open URL, quit) until end of input.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

var looper = new Looper();
SynchronizationContext.SetSynchronizationContext(looper);
var app = typeof(VELLANIA.Android.Resource).Assembly;
Activity.Start(app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
looper.Post(async _ =>
{
    string line;
    while ((line = await Task.Run(Console.ReadLine)) != null && line != "quit")
    {
        Act(line);
    }
}, null);
looper.Run();

void Act(string line)
{
    var words = line.Split(' ', 3);
    var id = words.Length > 1 ? typeof(VELLANIA.Android.Resource.Id).GetField(words[1])?.GetValue(null) as int? : null;
    var view = id == null ? null : (Dialog.Current?.ContentView ?? Activity.Current.ContentView).FindViewById<View>(id.Value);
    var menu = new Menu();
    if (words[0] == "menu")
    {
        Activity.Current.OnCreateOptionsMenu(menu);
    }
    var item = menu.Items.FirstOrDefault(i => i.ItemId == id);

    if (item != null)
    {
        Activity.Current.OnOptionsItemSelected(item);
    }
    else if (words[0] == "type" && view is TextView text)
    {
        text.Text = words.Length > 2 ? words[2] : "";
    }
    else if (words[0] == "click" && view != null)
    {
        view.PerformClick();
    }
    else if (words[0] == "open" && words.Length > 1)
    {
        Views(Activity.Current.ContentView).OfType<WebView>().First().LoadUrl(words[1]);
    }
    else
    {
        Console.WriteLine("no such action or item on the screen: " + line + " (menu ID, type ID TEXT, click ID, open URL, quit)");
    }
}

static View[] Views(View view) => new[] { view }.Concat((view as ViewGroup)?.Children.SelectMany(Views) ?? Enumerable.Empty<View>()).ToArray();

/// <summary>The main thread's loop: runs what is posted, in turn, until no async method runs.</summary>
class Looper : SynchronizationContext
{
    private readonly BlockingCollection<Action> _messages = new BlockingCollection<Action>();
    private int _running;

    public override void Post(SendOrPostCallback callback, object state) => _messages.Add(() => callback(state));
    public override void OperationStarted() => Interlocked.Increment(ref _running);
    public override void OperationCompleted() => Interlocked.Decrement(ref _running);

    public void Run()
    {
        do
        {
            _messages.Take()();
        }
        while (_running > 0 || _messages.Count > 0);
    }
}
