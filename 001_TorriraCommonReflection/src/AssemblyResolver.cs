using System;
using System.Runtime.InteropServices;

namespace Torrira.Common.Reflection
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[GuidAttribute("C0187248-512F-465c-82A4-81D95D809D8E")]
	public class AssemblyResolver
	{
		private static String assemblyPath;

		private static System.Reflection.Assembly ResolveAssembly(object sender, ResolveEventArgs args)
		{
			String assemblyName = args.Name.Split(',')[0];
			if (!assemblyName.ToLower().EndsWith(".dll")) assemblyName += ".dll";

			try
			{
				return System.Reflection.Assembly.LoadFrom(assemblyPath + assemblyName);
			}
			catch (Exception)
			{
				// Returning null lets the runtime report the original load failure.
				return null;
			}
		}
		public AssemblyResolver() : this("") { }
		public AssemblyResolver(string assemblypath)
		{
			AssemblyPath = assemblypath;
			// Each constructed instance subscribes again, and every instance shares one static
			// folder.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveAssembly);
		}
		public void SetAssemblyPath(String value)
		{
			AssemblyPath = value;
		}
		public string GetAssemblyPath(){
			return assemblyPath;
		}

		public static string AssemblyPath
		{
			get { return AssemblyResolver.assemblyPath; }
			set {
				AssemblyResolver.assemblyPath = value;
				// Appends a trailing directory separator so the path joins directly with the file
				// name; "" becomes the separator alone, which resolves from the root. A null value
				// throws here.
				string separator = System.IO.Path.DirectorySeparatorChar.ToString();
				if (!AssemblyResolver.assemblyPath.EndsWith(separator)) AssemblyResolver.assemblyPath += separator;
			}
		}
	}
}
