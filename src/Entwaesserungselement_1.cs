/*
 * At first use of the class, the static constructor makes sure a proxy assembly sits beside the
 * executing assembly, rebuilding it from a template file in the application's folder when the DLL
 * is missing or older than that template. It then loads the assembly, caches reflection handles
 * for four methods and creates one proxy instance held in static fields. Every instance of this
 * class forwards its calls to that single shared proxy.
 */
namespace Subassembly
{
    using System;
    
    internal class Entwaesserungselement_1
    {
		private static object _subassemblyProxy;
		private static System.Reflection.MethodInfo _DrawMethod;
		private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
		private static System.Reflection.MethodInfo _GetInputParametersMethod;
		private static System.Reflection.MethodInfo _GetOutputParametersMethod;
		static Entwaesserungselement_1()
		{
			_subassemblyProxy = null;
			_DrawMethod = null;
			_GetLogicalNamesMethod = null;
			_GetInputParametersMethod = null;
			_GetOutputParametersMethod = null;
			// Location is the directory of this compiled assembly, which can differ from the
			// application executable's folder used for the template below.
			var assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			var proxyDllPath = System.IO.Path.Combine(assemblyPath, "0d30ee67ab834fc29a38f950ce84108a_Proxy.dll");
			var templatePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			var templateCodeFile = System.IO.Path.Combine(templatePath, "ProxyDllTemplate.tpl");
			var compileRequired = false;
			if(System.IO.File.Exists(proxyDllPath) == false)
			{
				compileRequired = true; 
			}
			else if (System.IO.File.Exists(templateCodeFile))
			{
				var proxyDllWriteTime = System.IO.File.GetLastWriteTime(proxyDllPath);
				var sourceFileWriteTime = System.IO.File.GetLastWriteTime(templateCodeFile);
				// Strict comparison, so equal write times do not trigger a rebuild.
				if(proxyDllWriteTime < sourceFileWriteTime)
					compileRequired = true;
			}
			if(compileRequired)
			{ 
				// Reached with no DLL and no template, this read throws FileNotFoundException out
				// of the static constructor.
				var content = System.IO.File.ReadAllText(templateCodeFile);
				// Replace substitutes every occurrence of each placeholder literally.
				var sourceCodes = content.Replace("%SubassemblyClassName_Proxy%", "Entwaesserungselement_1");
				sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%","0d30ee67ab834fc29a38f950ce84108a");
				sourceCodes = sourceCodes.Replace("%Version_Proxy%", "10.4.524.0");
				var windowsFormsReferenceDll = "System.Windows.Forms.dll";
				var cSharpDll = "Microsoft.CSharp.dll";
				var systemDll = "System.dll";
				string[] assembliesReferenced = new string[] {windowsFormsReferenceDll, cSharpDll,  systemDll};
				// Deleting first means a failed compile leaves no DLL behind, so the next load
				// attempts the compile again.
				if(System.IO.File.Exists(proxyDllPath))
					System.IO.File.Delete(proxyDllPath); //Delete the old compiled dll file
				CompileCodes(sourceCodes, assembliesReferenced, proxyDllPath);
			}
            InitializeMethods(proxyDllPath);
		}
 
		static void InitializeMethods(string dllFile)
		{
			// A load, type or constructor failure escapes the static constructor, as a compile
			// error does.
			var asmb = System.Reflection.Assembly.LoadFrom(dllFile);
			// Passing true makes a missing type throw instead of returning null.
			var instanceType = asmb.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Entwaesserungselement_1", true);
 
			// GetMethod by name alone returns null if the method is absent and throws if it is
			// overloaded.
			_DrawMethod = instanceType.GetMethod("Draw");
			_GetLogicalNamesMethod = instanceType.GetMethod("GetLogicalNames");
			_GetInputParametersMethod = instanceType.GetMethod("GetInputParameters");
			_GetOutputParametersMethod = instanceType.GetMethod("GetOutputParameters");
 
			// Requires a public parameterless constructor on the proxy type.
			_subassemblyProxy = System.Activator.CreateInstance(instanceType);
		}
 
		static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
            // The third argument requests debug information for the output assembly.
            var compilerParameter = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
			compilerParameter.GenerateExecutable = false;
			using (var provider = new Microsoft.CSharp.CSharpCodeProvider())
			{
				var results = provider.CompileAssemblyFromSource(compilerParameter, sourceCodes);
				if (results.Errors.HasErrors == true)
				{
					throw new ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
				}
			}
		}
 
		/// <summary>
		/// Each forwarder passes no arguments and discards the result; if the proxy lacks the
		/// method, the null method field makes the call throw.
		/// </summary>
		public void Draw()
		{
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}
 
		public void GetLogicalNames()
		{
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}
 
		public void GetOutputParameters()
		{
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}
 
		public void GetInputParameters()
		{
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}
    }
}
