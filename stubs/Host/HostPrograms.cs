// Stand-ins for host programs the pane talks to: the service manager with the report wizard
// (Gardatra.APServiceManager12), the document preview (Gardatra.DmsUI) and XPO's session types
// (DevExpress.Xpo). They record what they are handed and answer what the example or a test sets.
namespace Gardatra.APServiceManager12
{
    using System;
    using System.Collections.Generic;

    public enum APServiceCode
    {
        apsvcModules
    }

    public interface IAPParameters
    {
        void SetValue(string name, object value);
        object GetValue(string name);
    }

    public interface IAPFunction
    {
        IAPParameters GetInputParameters();
        IAPParameters GetOutputParameters();
        void ExecuteFunction();
    }

    public interface IAPService
    {
        IAPService FindServiceName(string name);
        IAPFunction FindFunctionName(string name);
    }

    public class APParameters : IAPParameters
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void SetValue(string name, object value)
        {
            Values[name] = value;
        }

        public object GetValue(string name)
        {
            object value;
            return Values.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// A host function: each run records its input; Executing, set by the example or a test, does
    /// the host program's part and fills the output.
    /// </summary>
    public class APFunction : IAPFunction
    {
        private APParameters _Input = new APParameters();
        private APParameters _Output = new APParameters();

        public Action<APParameters, APParameters> Executing { get; set; }

        public List<APParameters> Runs { get; } = new List<APParameters>();

        public IAPParameters GetInputParameters()
        {
            _Input = new APParameters();
            return _Input;
        }

        public IAPParameters GetOutputParameters()
        {
            return _Output;
        }

        public void ExecuteFunction()
        {
            _Output = new APParameters();
            Runs.Add(_Input);
            Executing?.Invoke(_Input, _Output);
        }
    }

    public class APService : IAPService
    {
        public Dictionary<string, APService> Services { get; } = new Dictionary<string, APService>();
        public Dictionary<string, APFunction> Functions { get; } = new Dictionary<string, APFunction>();

        public IAPService FindServiceName(string name)
        {
            APService service;
            return Services.TryGetValue(name, out service) ? service : null;
        }

        public IAPFunction FindFunctionName(string name)
        {
            APFunction function;
            return Functions.TryGetValue(name, out function) ? function : null;
        }
    }

    public class APServiceManager
    {
        public APService Modules { get; } = new APService();

        public IAPService FindService(APServiceCode code)
        {
            return code == APServiceCode.apsvcModules ? Modules : null;
        }
    }
}

namespace Gardatra.DmsUI.DocPreviewControl
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// The document preview: shows the document's name and, for a readable file, its text.
    /// Document references have the form "add-in*suffix#identifier"; the identifier is the file.
    /// </summary>
    public class PreviewHandlerHost : UserControl
    {
        private readonly Label _Title = new Label { Dock = DockStyle.Top, Height = 20, UseMnemonic = false };
        private readonly TextBox _Text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private string _StatusMessage;

        public PreviewHandlerHost()
        {
            Controls.Add(_Text);
            Controls.Add(_Title);
        }

        public string StatusMessage
        {
            get { return _StatusMessage; }
            set
            {
                _StatusMessage = value;
                _Title.Text = value;
            }
        }

        public string DocumentFile { get; private set; }

        public void OpenDmsDocument(string docRef)
        {
            int index = (docRef ?? string.Empty).IndexOf('#');
            DocumentFile = index < 0 ? null : docRef.Substring(index + 1);
            if (string.IsNullOrEmpty(DocumentFile) || !File.Exists(DocumentFile))
            {
                _Title.Text = _StatusMessage;
                _Text.Text = string.Empty;
                return;
            }
            _Title.Text = Path.GetFileName(DocumentFile);
            _Text.Text = File.ReadAllText(DocumentFile);
        }
    }
}

namespace DevExpress.Xpo.Metadata
{
    public class XPClassInfo
    {
        public XPClassInfo(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }
}

namespace DevExpress.Xpo
{
    public class Session
    {
        public string ConnectionString { get; set; }
    }

    public class UnitOfWork : Session
    {
    }
}
