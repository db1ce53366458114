#pragma warning disable 1591

namespace VELLANIA.Android {
	
	
	/// <summary>
	///  Fake resource class that tools use since there is no such thing as classlib resources
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::ModernHttpClient.Resource.String.library_name = global::VELLANIA.Android.Resource.String.library_name;
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int ic_vellania = 2130837504;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f070008
			public const int cancelbutton = 2131165192;
			
			// aapt resource value: 0x7f070003
			public const int editText1 = 2131165187;
			
			// aapt resource value: 0x7f070004
			public const int envRadioGroup = 2131165188;
			
			// aapt resource value: 0x7f070002
			public const int macaddress = 2131165186;
			
			// aapt resource value: 0x7f070001
			public const int macaddresslabel = 2131165185;
			
			// aapt resource value: 0x7f070000
			public const int mainWebView = 2131165184;
			
			// aapt resource value: 0x7f070005
			public const int prodRadioButton = 2131165189;
			
			// aapt resource value: 0x7f070007
			public const int savebutton = 2131165191;
			
			// aapt resource value: 0x7f070009
			public const int setup = 2131165193;
			
			// aapt resource value: 0x7f070006
			public const int testRadioButton = 2131165190;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int Main = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Setup = 2130903041;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			// aapt resource value: 0x7f060000
			public const int MainMenu = 2131099648;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f040001
			public const int app_name = 2130968577;
			
			// aapt resource value: 0x7f040000
			public const int library_name = 2130968576;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f050000
			public const int MyTheme = 2131034112;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
