#pragma warning disable 1591

namespace AndroidFramework
{
	/// <summary>
	///  All resources - Designer file
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
	    /// <summary>
		///  Attribute resources
		/// </summary>
	    public class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
	    /// <summary>
		///  String resources
		/// </summary>
		public class String
		{
			
			// aapt resource value: 0x7f020000
			public static int ApplicationName = 2130837504;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
