// Replacement for the RazorEngine package (not served by any registry here): only what Mail.RenderView calls.
// Engine.Razor keeps the templates added by key, parses each with System.Web.Razor and compiles it with CodeDom
// into a class over TemplateBase (Model is dynamic); a template that sets Layout = "<key>" is rendered into that
// template's RenderBody().
using RazorEngine.Templating;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Razor;

namespace RazorEngine
{
    public static class Engine
    {
        public static IRazorEngineService Razor { get; } = new RazorEngineService();
    }
}

namespace RazorEngine.Templating
{
    public enum ResolveType { Global, Include, Layout }

    public interface ITemplateKey
    {
        string Name { get; }
    }

    public class NameOnlyTemplateKey : ITemplateKey
    {
        /// <summary>
        /// Only the name is kept here; resolveType and context are ignored, whereas RazorEngine's
        /// key stores them.
        /// </summary>
        public NameOnlyTemplateKey(string name, ResolveType resolveType, ITemplateKey context)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class LoadedTemplateSource
    {
        /// <summary>
        /// templateFile is ignored in this stub, while RazorEngine keeps it as the source's
        /// TemplateFile.
        /// </summary>
        public LoadedTemplateSource(string template, string templateFile = null)
        {
            Template = template;
        }

        public string Template { get; }
    }

    public interface IRazorEngineService
    {
        void AddTemplate(ITemplateKey key, LoadedTemplateSource templateSource);
        void RunCompile(ITemplateKey key, TextWriter writer, Type modelType = null, object model = null, object viewBag = null);
    }

    /// <summary>Texto que se escribe sin codificar (RenderBody, Raw).</summary>
    public class RawString : IHtmlString
    {
        private readonly string _texto;
        public RawString(string texto) { _texto = texto; }
        public string ToHtmlString() => _texto;
        public override string ToString() => _texto;
    }

    /// <summary>Base de las plantillas compiladas.</summary>
    public abstract class TemplateBase
    {
        internal StringBuilder Salida = new StringBuilder();
        internal string Cuerpo;

        public dynamic Model { get; set; }
        public string Layout { get; set; }

        public abstract void Execute();

        public void WriteLiteral(object valor) => Salida.Append(valor);

        public void Write(object valor) =>
            Salida.Append(valor is IHtmlString html ? html.ToHtmlString() : HttpUtility.HtmlEncode(Convert.ToString(valor)));

        public RawString RenderBody() => new RawString(Cuerpo);

        public RawString Raw(object valor) => new RawString(Convert.ToString(valor));
    }

    public class RazorEngineService : IRazorEngineService
    {
        private readonly ConcurrentDictionary<string, string> _plantillas = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, Type> _compiladas = new ConcurrentDictionary<string, Type>();

        public void AddTemplate(ITemplateKey key, LoadedTemplateSource templateSource) => _plantillas[key.Name] = templateSource.Template;

        /// <summary>
        /// modelType and viewBag are ignored here, unlike RazorEngine, which uses them to type the
        /// template and fill its ViewBag.
        /// </summary>
        public void RunCompile(ITemplateKey key, TextWriter writer, Type modelType = null, object model = null, object viewBag = null)
        {
            var plantilla = Ejecutar(key.Name, model, null);
            while (plantilla.Layout != null)
                plantilla = Ejecutar(plantilla.Layout, model, plantilla.Salida.ToString());
            writer.Write(plantilla.Salida.ToString());
        }

        private TemplateBase Ejecutar(string nombre, object model, string cuerpo)
        {
            if (!_plantillas.TryGetValue(nombre, out var texto))
                throw new InvalidOperationException("No se encontró la plantilla " + nombre + ".");
            var plantilla = (TemplateBase)Activator.CreateInstance(_compiladas.GetOrAdd(texto, Compilar));
            plantilla.Model = model;
            plantilla.Cuerpo = cuerpo;
            plantilla.Execute();
            return plantilla;
        }

        private static Type Compilar(string texto)
        {
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultBaseClass = typeof(TemplateBase).FullName,
                DefaultClassName = "Plantilla",
                DefaultNamespace = "RazorEngine.Compiladas",
                GeneratedClassContext = new System.Web.Razor.Generator.GeneratedClassContext("Execute", "Write", "WriteLiteral")
            };
            foreach (var ns in new[] { "System", "System.Linq", "System.Collections.Generic" })
                host.NamespaceImports.Add(ns);
            var codigo = new RazorTemplateEngine(host).GenerateCode(new StringReader(texto));
            if (!codigo.Success)
                throw new InvalidOperationException("Plantilla con errores: " + string.Join("; ", codigo.ParserErrors.Select(e => e.Message)));
            var parametros = new CompilerParameters { GenerateInMemory = true };
            parametros.ReferencedAssemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location) && !a.GetName().Name.StartsWith("App_Web_"))
                .GroupBy(a => a.GetName().Name).Select(g => g.First().Location).ToArray());
            using (var proveedor = new Microsoft.CSharp.CSharpCodeProvider())
            {
                var resultado = proveedor.CompileAssemblyFromDom(parametros, codigo.GeneratedCode);
                if (resultado.Errors.HasErrors)
                    throw new InvalidOperationException("No compila la plantilla: " + string.Join("; ", resultado.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText)));
                return resultado.CompiledAssembly.GetType("RazorEngine.Compiladas.Plantilla");
            }
        }
    }
}
