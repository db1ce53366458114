// Stands in for Android's Android.Views: views, menus and the inflaters that build them from the app's resource files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    public class View
    {
        /// <summary>
        /// A view without an id keeps 0 here. Android gives it NO_ID (-1).
        /// </summary>
        public int Id { get; set; }
        public string IdName { get; set; }
        public ViewGroup Parent { get; internal set; }

        public event EventHandler Click;

        public T FindViewById<T>(int id) where T : View
        {
            if (Id == id)
            {
                return (T)this;
            }
            return (this as ViewGroup)?.Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public override string ToString() => IdName;
    }

    public class ViewGroup : View
    {
        public List<View> Children { get; } = new List<View>();

        public void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public override string ToString() => string.Join(" | ", Children);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IMenu
    {
        List<IMenuItem> Items { get; }
    }

    public class Menu : IMenu
    {
        public List<IMenuItem> Items { get; } = new List<IMenuItem>();
    }

    public class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
    }

    public class MenuInflater
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            var app = _context.GetType().Assembly;
            foreach (var item in Resources.Load(app, "menu", "Menu", menuRes).Elements("item"))
            {
                // Only top-level items are read, and only their ids. Android also inflates items
                // inside groups, along with their titles and icons.
                menu.Items.Add(new MenuItem { ItemId = ResourceIdManager.GetId(app, "Id", Resources.IdName(item)) });
            }
        }
    }

    public class LayoutInflater
    {
        private readonly Context _context;

        public LayoutInflater(Context context)
        {
            _context = context;
        }

        public View Inflate(int resource, ViewGroup root)
        {
            var app = _context.GetType().Assembly;
            var view = Build(Resources.Load(app, "layout", "Layout", resource), app);
            // The inflated view is returned even when root is given. Android's Inflate(resource,
            // root) returns root in that case.
            root?.AddView(view);
            return view;
        }

        private static View Build(XElement element, System.Reflection.Assembly app)
        {
            // Only tags named after a view class of this stub resolve here. Merge, include and
            // custom views, which Android inflates, find no type.
            var type = typeof(View).Assembly.GetTypes().Single(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type);
            view.IdName = Resources.IdName(element);
            if (view.IdName != null)
            {
                view.Id = ResourceIdManager.GetId(app, "Id", view.IdName);
            }
            if (view is TextView text)
            {
                text.Text = (string)element.Attribute(Resources.Ns + "text") ?? "";
            }
            if (view is RadioButton radio)
            {
                radio.Checked = (bool?)element.Attribute(Resources.Ns + "checked") ?? false;
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child, app));
            }
            return view;
        }
    }

    /// <summary>The app's resource files, copied beside it under Resources/.</summary>
    internal static class Resources
    {
        public static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";

        public static XElement Load(System.Reflection.Assembly app, string folder, string kind, int id)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
            var name = ResourceIdManager.GetName(app, kind, id);
            return XElement.Load(Directory.GetFiles(dir, name + ".*").Single());
        }

        public static string IdName(XElement element)
        {
            var id = (string)element.Attribute(Ns + "id");
            return id?.Substring(id.IndexOf('/') + 1);
        }
    }
}
