// Stand-in of the phone SDK's markup compile: for each .xaml with x:Class, the partial class with a
// field per x:Name (typed as the element) and InitializeComponent(), which has
// Application.LoadComponent load the XAML, then finds each named element.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

[Generator]
public class XamlGenerator : IIncrementalGenerator
{
    static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
    static readonly string[] Presentation = { "System.Windows.Controls", "System.Windows.Shapes" };

    public void Initialize(IncrementalGeneratorInitializationContext context)
    {
        var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml")).Combine(context.CompilationProvider);
        context.RegisterSourceOutput(files, (output, pair) =>
        {
            var (file, compilation) = pair;
            var root = XElement.Parse(file.GetText().ToString());
            var cls = (string)root.Attribute(X + "Class");
            if (cls == null)
                return;
            var name = Path.GetFileName(file.Path);
            var named = root.Descendants().Where(e => e.Attribute(X + "Name") != null)
                .Select(e => (Name: e.Attribute(X + "Name").Value, Type: "global::" + TypeOf(e.Name, compilation))).ToList();
            var code = new StringBuilder()
                .AppendLine($"namespace {cls.Substring(0, cls.LastIndexOf('.'))}")
                .AppendLine($"{{\n    partial class {cls.Substring(cls.LastIndexOf('.') + 1)}\n    {{")
                .AppendLine("        bool _contentLoaded;");
            foreach (var (field, type) in named)
                code.AppendLine($"        internal {type} {field};");
            code.AppendLine("        public void InitializeComponent()\n        {")
                .AppendLine("            if (_contentLoaded) return;\n            _contentLoaded = true;")
                .AppendLine($"            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"/{compilation.AssemblyName};component/{name}\", global::System.UriKind.Relative));");
            foreach (var (field, type) in named)
                code.AppendLine($"            {field} = ({type})FindName(\"{field}\");");
            output.AddSource(name + ".g.cs", code.AppendLine("        }\n    }\n}").ToString());
        });
    }

    static string TypeOf(XName element, Compilation compilation)
    {
        var ns = element.NamespaceName;
        // Default-namespace elements are looked up only in Controls and Shapes; the SDK resolves
        // any mapped XAML namespace.
        var spaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : Presentation;
        return spaces.Select(s => s + "." + element.LocalName).First(t => compilation.GetTypeByMetadataName(t) != null);
    }
}
