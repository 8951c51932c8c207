// Stand-in for what loads an add-in into Outlook: the VSTO runtime (Microsoft.Office.Tools, Microsoft.VisualStudio.Tools.
// Applications.Runtime), Office's ribbon interfaces (Microsoft.Office.Core) and Office's own part, which reads an add-in's
// ribbon XML and calls the methods that it names. Not Office: AddInLoader runs the lifecycle that Office runs and
// OfficeRibbon plays the ribbon, printing its labels where Office would draw them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { }
    }

    /// <summary>The data cache of a document; an Outlook add-in has none.</summary>
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

namespace Microsoft.Office.Tools
{
    public class CustomTaskPaneCollection : IDisposable
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object host, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }
    }

    public abstract class OutlookAddInBase
    {
        private readonly IServiceProvider serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected Microsoft.VisualStudio.Tools.Applications.Runtime.ICachedDataHost DataHost { get { return null; } }

        protected T GetHostItem<T>(Type type, string primaryCookie) { return (T)serviceProvider.GetService(type); }

        protected void BeginInit() { }
        protected void EndInit() { }
        protected void OnStartup() { Startup?.Invoke(this, EventArgs.Empty); }

        protected internal virtual void Initialize() { }
        protected internal virtual void InitializeDataBindings() { }
        protected internal virtual void FinishInitialization() { }
        protected internal virtual IRibbonExtensibility CreateRibbonExtensibilityObject() { return null; }
        protected internal virtual void OnShutdown() { Shutdown?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Loads an add-in as Office does and unloads it when Outlook has quit.</summary>
    public class AddInLoader : IServiceProvider
    {
        private AddInLoader(Interop.Outlook.Application application) { Application = application; }

        public Interop.Outlook.Application Application { get; }
        public OutlookAddInBase AddIn { get; private set; }
        public OfficeRibbon Ribbon { get; private set; }

        public static AddInLoader Load(Interop.Outlook.Application application, Func<Factory, IServiceProvider, OutlookAddInBase> create)
        {
            var loader = new AddInLoader(application);
            loader.AddIn = create(new Factory(), loader);
            loader.AddIn.Initialize();
            loader.AddIn.InitializeDataBindings();
            loader.AddIn.FinishInitialization();
            loader.Ribbon = new OfficeRibbon(loader.AddIn.CreateRibbonExtensibilityObject());
            return loader;
        }

        public void Unload() { AddIn.OnShutdown(); }

        object IServiceProvider.GetService(Type serviceType)
        {
            return serviceType == typeof(Interop.Outlook.Application) ? Application : null;
        }
    }

    /// <summary>Office's part of the ribbon: the explorer's and the read mail's customUI, their callbacks and labels.</summary>
    public class OfficeRibbon : IRibbonUI
    {
        private static readonly string[] RibbonIds = { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read" };
        private readonly object extensibility;
        private readonly Dictionary<string, XDocument> customUIs = new Dictionary<string, XDocument>();

        public OfficeRibbon(IRibbonExtensibility extensibility)
        {
            this.extensibility = extensibility;
            foreach (string ribbonId in RibbonIds)
            {
                string xml = extensibility?.GetCustomUI(ribbonId);
                if (xml != null)
                {
                    customUIs[ribbonId] = XDocument.Parse(xml);
                    string onLoad = (string)customUIs[ribbonId].Root.Attribute("onLoad");
                    if (onLoad != null)
                    {
                        Call(onLoad, this);
                    }
                }
            }
            Invalidate();
        }

        /// <summary>A click on a control in the explorer, or in a mail's inspector when context is one.</summary>
        public void Click(string controlId, object context)
        {
            XDocument customUI = customUIs[context is Interop.Outlook.Inspector ? RibbonIds[1] : RibbonIds[0]];
            XElement control = customUI.Descendants().First(e => (string)e.Attribute("id") == controlId);
            Call((string)control.Attribute("onAction"), new RibbonControl(controlId, context));
        }

        /// <summary>Office asks again for every label and shows it.</summary>
        public void Invalidate()
        {
            foreach (var customUI in customUIs)
            {
                var labels = customUI.Value.Descendants().Where(e => e.Attribute("getLabel") != null)
                    .Select(e => (string)e.Attribute("id") + "=" + Call((string)e.Attribute("getLabel"), new RibbonControl((string)e.Attribute("id"), null)));
                Console.WriteLine("ribbon " + customUI.Key + ": " + string.Join(", ", labels));
            }
        }

        private object Call(string method, object argument)
        {
            return extensibility.GetType().GetMethod(method).Invoke(extensibility, new[] { argument });
        }

        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, object context) { Id = id; Context = context; }

            public string Id { get; }
            public object Context { get; }
            public string Tag { get { return ""; } }
        }
    }
}
