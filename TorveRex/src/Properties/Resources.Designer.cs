namespace TorveRex.Properties
{
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TorveRex.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static System.Drawing.Icon App
		{
			get
			{
				object obj = ResourceManager.GetObject("App", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Bitmap bqbkBg
		{
			get
			{
				object obj = ResourceManager.GetObject("bqbkBg", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap btnAddPrj
		{
			get
			{
				object obj = ResourceManager.GetObject("btnAddPrj", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap btnNext
		{
			get
			{
				object obj = ResourceManager.GetObject("btnNext", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap btnOpenPrj
		{
			get
			{
				object obj = ResourceManager.GetObject("btnOpenPrj", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap btnPre
		{
			get
			{
				object obj = ResourceManager.GetObject("btnPre", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap close
		{
			get
			{
				object obj = ResourceManager.GetObject("close", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap close_Hover
		{
			get
			{
				object obj = ResourceManager.GetObject("close_Hover", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap deskDefalut
		{
			get
			{
				object obj = ResourceManager.GetObject("deskDefalut", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap deskLogo
		{
			get
			{
				object obj = ResourceManager.GetObject("deskLogo", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap AlvorioHomeIcon
		{
			get
			{
				object obj = ResourceManager.GetObject("AlvorioHomeIcon", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap AlvorioLogo
		{
			get
			{
				object obj = ResourceManager.GetObject("AlvorioLogo", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap HomeBackground
		{
			get
			{
				object obj = ResourceManager.GetObject("HomeBackground", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap info
		{
			get
			{
				object obj = ResourceManager.GetObject("info", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap login_pic
		{
			get
			{
				object obj = ResourceManager.GetObject("login-pic", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap logo
		{
			get
			{
				object obj = ResourceManager.GetObject("logo", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap logoBq
		{
			get
			{
				object obj = ResourceManager.GetObject("logoBq", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap logoBq_white
		{
			get
			{
				object obj = ResourceManager.GetObject("logoBq_white", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static string MenuBar
		{
			get
			{
				return ResourceManager.GetString("MenuBar", resourceCulture);
			}
		}

		internal static string MenuBar_7
		{
			get
			{
				return ResourceManager.GetString("MenuBar_7", resourceCulture);
			}
		}

		internal static string MenuBarLight
		{
			get
			{
				return ResourceManager.GetString("MenuBarLight", resourceCulture);
			}
		}

		internal static System.Drawing.Bitmap ModuleIcon
		{
			get
			{
				object obj = ResourceManager.GetObject("ModuleIcon", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap NoContent
		{
			get
			{
				object obj = ResourceManager.GetObject("NoContent", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static string OCXInfo
		{
			get
			{
				return ResourceManager.GetString("OCXInfo", resourceCulture);
			}
		}

		internal static System.Drawing.Bitmap pc_login
		{
			get
			{
				object obj = ResourceManager.GetObject("pc_login", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap phone_login
		{
			get
			{
				object obj = ResourceManager.GetObject("phone_login", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap picclose
		{
			get
			{
				object obj = ResourceManager.GetObject("picclose", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap PnlShadowt1
		{
			get
			{
				object obj = ResourceManager.GetObject("PnlShadowt1", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap qdBg
		{
			get
			{
				object obj = ResourceManager.GetObject("qdBg", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save0
		{
			get
			{
				object obj = ResourceManager.GetObject("save0", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save1
		{
			get
			{
				object obj = ResourceManager.GetObject("save1", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save10
		{
			get
			{
				object obj = ResourceManager.GetObject("save10", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save11
		{
			get
			{
				object obj = ResourceManager.GetObject("save11", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save12
		{
			get
			{
				object obj = ResourceManager.GetObject("save12", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save13
		{
			get
			{
				object obj = ResourceManager.GetObject("save13", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save14
		{
			get
			{
				object obj = ResourceManager.GetObject("save14", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save15
		{
			get
			{
				object obj = ResourceManager.GetObject("save15", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save16
		{
			get
			{
				object obj = ResourceManager.GetObject("save16", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save17
		{
			get
			{
				object obj = ResourceManager.GetObject("save17", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save18
		{
			get
			{
				object obj = ResourceManager.GetObject("save18", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save19
		{
			get
			{
				object obj = ResourceManager.GetObject("save19", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save2
		{
			get
			{
				object obj = ResourceManager.GetObject("save2", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save20
		{
			get
			{
				object obj = ResourceManager.GetObject("save20", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save21
		{
			get
			{
				object obj = ResourceManager.GetObject("save21", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save22
		{
			get
			{
				object obj = ResourceManager.GetObject("save22", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save23
		{
			get
			{
				object obj = ResourceManager.GetObject("save23", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save24
		{
			get
			{
				object obj = ResourceManager.GetObject("save24", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save3
		{
			get
			{
				object obj = ResourceManager.GetObject("save3", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save4
		{
			get
			{
				object obj = ResourceManager.GetObject("save4", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save5
		{
			get
			{
				object obj = ResourceManager.GetObject("save5", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save6
		{
			get
			{
				object obj = ResourceManager.GetObject("save6", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save7
		{
			get
			{
				object obj = ResourceManager.GetObject("save7", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save8
		{
			get
			{
				object obj = ResourceManager.GetObject("save8", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap save9
		{
			get
			{
				object obj = ResourceManager.GetObject("save9", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap saveSuccess
		{
			get
			{
				object obj = ResourceManager.GetObject("saveSuccess", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap success
		{
			get
			{
				object obj = ResourceManager.GetObject("success", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap user_name
		{
			get
			{
				object obj = ResourceManager.GetObject("user_name", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap user_password
		{
			get
			{
				object obj = ResourceManager.GetObject("user_password", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap VersionBackImg
		{
			get
			{
				object obj = ResourceManager.GetObject("VersionBackImg", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
	}
}
