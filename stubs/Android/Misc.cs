// Stands in for Android's Android.Graphics, Android.Runtime and Android.Util, and maps resource names
// to the numbers in the app's Resource class.
using System.Linq;
using System.Reflection;

namespace Android.Graphics
{
    public class Bitmap
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>The ids are fixed in Resource.Designer.cs here: nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }

        /// <summary>The number of resource NAME of KIND ("Id", "Layout", "Menu") in the app's Resource class.</summary>
        internal static int GetId(Assembly app, string kind, string name)
        {
            return (int)Fields(app, kind).Single(f => f.Name == name).GetValue(null);
        }

        internal static string GetName(Assembly app, string kind, int id)
        {
            return Fields(app, kind).First(f => (int)f.GetValue(null) == id).Name;
        }

        private static FieldInfo[] Fields(Assembly app, string kind)
        {
            return app.GetTypes().Single(t => t.Name == "Resource" && t.DeclaringType == null).GetNestedType(kind).GetFields();
        }
    }
}

namespace Android.Util
{
    /// <summary>Only the namespace is named by the app.</summary>
    public static class Log
    {
    }
}
