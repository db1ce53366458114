// Stands in for the resource class of the ModernHttpClient library on Android; Resource.Designer.cs sets it.
namespace ModernHttpClient
{
    public partial class Resource
    {
        public partial class String
        {
            public static int library_name;
        }
    }
}
