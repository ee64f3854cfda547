// Stand-in for the macOS frameworks: sends DllImports of /System/Library/Frameworks/... to the stand-in library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace MacFrameworks
{
    public static class MacFrameworksLibrary
    {
        internal const string Name = "MacFrameworks";
        private const string FrameworksPrefix = "/System/Library/Frameworks/";
        private static readonly HashSet<Assembly> mapped = new HashSet<Assembly>();
        private static readonly HashSet<AssemblyLoadContext> hooked = new HashSet<AssemblyLoadContext>();
        private static IntPtr handle;

        /// <summary>Path of the native stand-in, next to this assembly.</summary>
        public static string LibraryPath =>
            Path.Combine(Path.GetDirectoryName(typeof(MacFrameworksLibrary).Assembly.Location) ?? "", "libMacFrameworks.so");

        /// <summary>
        /// Maps the assembly's framework DllImports (and "MacFrameworks") to the stand-in, and its
        /// <c>NativeLibrary.Load(frameworkPath, asm, null)</c> calls (for data symbols). Safe to call again.
        /// </summary>
        public static void MapFrameworkPaths(Assembly asm)
        {
            lock (mapped)
            {
                if (!mapped.Add(asm)) return;
                NativeLibrary.SetDllImportResolver(asm, Resolve);
                var context = AssemblyLoadContext.GetLoadContext(asm);
                if (context != null && hooked.Add(context))
                    context.ResolvingUnmanagedDll += (a, name) => IsMapped(a) ? Resolve(name, a, null) : IntPtr.Zero;
            }
        }

        private static bool IsMapped(Assembly asm)
        {
            lock (mapped) return mapped.Contains(asm);
        }

        private static IntPtr Resolve(string libraryName, Assembly asm, DllImportSearchPath? searchPath)
        {
            if (libraryName != Name && !libraryName.StartsWith(FrameworksPrefix, StringComparison.Ordinal)) return IntPtr.Zero;
            lock (mapped)
            {
                if (handle == IntPtr.Zero) handle = NativeLibrary.Load(LibraryPath);
                return handle;
            }
        }
    }
}
