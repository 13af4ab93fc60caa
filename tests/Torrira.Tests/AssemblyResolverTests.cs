/*
 * Compiles a small assembly into a fresh temporary folder, builds an AssemblyResolver on that
 * folder, and checks that Assembly.Load then finds the assembly by name while an unknown name
 * still fails.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using Microsoft.CSharp;
using Torrira.Common.Reflection;
using Xunit;

namespace Torrira.Tests
{
    public class AssemblyResolverTests
    {
        [Fact]
        public void LoadsAnAssemblyThatOnlyTheFolderHolds()
        {
            string folder = Path.Combine(Path.GetTempPath(), "resolver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The GUID in the name means no other folder can hold an assembly of that name, so
            // only the resolver's folder can supply it.
            string name = "ResolverProbe" + Guid.NewGuid().ToString("N");
            var options = new CompilerParameters { OutputAssembly = Path.Combine(folder, name + ".dll") };
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options, "public class Probe {}");
            Assert.False(built.Errors.HasErrors);

            // The instance is thrown away, so the constructor alone has to make the folder
            // searchable.
            new AssemblyResolver(folder);
            Assembly loaded = Assembly.Load(name);

            Assert.Equal(name, loaded.GetName().Name);
            // A name the folder doesn't hold still ends in FileNotFoundException, so the resolver
            // doesn't hide load failures.
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("NoSuchLibrary" + Guid.NewGuid().ToString("N")));
        }
    }
}
