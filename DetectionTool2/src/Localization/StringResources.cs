namespace Localization
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;


    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    internal class StringResources
    {
        private static System.Resources.ResourceManager resourceManager;

        private static System.Globalization.CultureInfo resourceCulture;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal StringResources()
        {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceStore
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                if ((resourceManager == null))
                {
                    resourceManager = new global::System.Resources.ResourceManager("d8UJRyWLXYZUYixWQi.Y5jIgPXHlvdpcaENFe", typeof(StringResources).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return resourceCulture;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                resourceCulture = value;
            }
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText01()
        {
            return ResourceStore.GetString("myiOlVUdfK", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText02()
        {
            return ResourceStore.GetString("Pl3OIQi7jV", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText03()
        {
            return ResourceStore.GetString("CQWOjFIU1n", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText04()
        {
            return ResourceStore.GetString("DIrO6wD3aR", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText05()
        {
            return ResourceStore.GetString("xPJOahHjnD", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText06()
        {
            return ResourceStore.GetString("JDiORnyoqu", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText07()
        {
            return ResourceStore.GetString("pxeObhwCAQ", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText08()
        {
            return ResourceStore.GetString("Xy4On5Nmh6", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText09()
        {
            return ResourceStore.GetString("GeJOqGv6Ja", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText10()
        {
            return ResourceStore.GetString("FquOWAxWd6", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText11()
        {
            return ResourceStore.GetString("nPEO27oXGn", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText12()
        {
            return ResourceStore.GetString("JGdOQ5rKVm", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText13()
        {
            return ResourceStore.GetString("kriOPd5FL3", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText14()
        {
            return ResourceStore.GetString("D9sOpMPoDh", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText15()
        {
            return ResourceStore.GetString("aDUOC0EmmW", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText16()
        {
            return ResourceStore.GetString("i1ROesx85v", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText17()
        {
            return ResourceStore.GetString("a0MOJVsPp9", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText18()
        {
            return ResourceStore.GetString("PIJOv6Mniw", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText19()
        {
            return ResourceStore.GetString("GRWOZfqM84", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText20()
        {
            return ResourceStore.GetString("N3yOKQumfR", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string CertInfoTabIndex()
        {
            return ResourceStore.GetString("ECQOuhgASd", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText22()
        {
            return ResourceStore.GetString("ybNONIq8SU", resourceCulture);
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string LocalizedText23()
        {
            return ResourceStore.GetString("TfHOzA9aXF", resourceCulture);
        }
    }
}
