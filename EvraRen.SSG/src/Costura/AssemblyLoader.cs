/*
 * Lets the process load dependency assemblies that are stored as Deflate-compressed manifest
 * resources inside this assembly. Attach subscribes ResolveAssembly to the domain's
 * AssemblyResolve event. Each request then checks a cache of earlier misses, reuses an already
 * loaded assembly with the same name and culture, or maps the lowercased name to a resource
 * through assemblyNames, inflates it in memory and loads it, adding symbols from symbolNames when
 * they are listed. The two name tables are filled once in the static constructor and only read
 * afterwards; only nullCache changes later, under nullCacheLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Costura
{
[CompilerGenerated]
static class AssemblyLoader
{
	/// <summary>
	/// Full names of requests that found no embedded resource, so a repeated request returns null
	/// without searching again; it is read and written only under nullCacheLock because resolve
	/// events may come from several threads.
	/// </summary>
	static readonly object nullCacheLock = new object();
	static readonly Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
	/// <summary>
	/// Maps a lowercase simple name, prefixed with the culture name for satellite resource
	/// assemblies, to the resource holding that assembly.
	/// </summary>
	static readonly Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
	/// <summary>
	/// Same keys, but only for assemblies whose symbols are embedded too.
	/// </summary>
	static readonly Dictionary<string, string> symbolNames = new Dictionary<string, string>();
    static int isAttached;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, which would make type initialization fail, so each
    /// key may appear once per table; keys must be lowercase apart from the culture prefix.
    /// </summary>
    static AssemblyLoader()
    {
	    assemblyNames.Add("aerowizard", "costura.aerowizard.dll.compressed");
	    assemblyNames.Add("aforge", "costura.aforge.dll.compressed");
	    assemblyNames.Add("aforge.imaging", "costura.aforge.imaging.dll.compressed");
	    assemblyNames.Add("aforge.math", "costura.aforge.math.dll.compressed");
	    assemblyNames.Add("antlr3.runtime", "costura.antlr3.runtime.dll.compressed");
	    assemblyNames.Add("automation.bdaq", "costura.automation.bdaq.dll.compressed");
	    assemblyNames.Add("basler.pylon", "costura.basler.pylon.dll.compressed");
	    assemblyNames.Add("cameracalibration.net", "costura.cameracalibration.net.dll.compressed");
	    assemblyNames.Add("cs-CZ.digitalimagecorrelation.resources", "costura.cs-CZ.digitalimagecorrelation.resources.dll.compressed");
	    assemblyNames.Add("dalsa.saperalt.sapclassbasic", "costura.dalsa.saperalt.sapclassbasic.dll.compressed");
	    assemblyNames.Add("de.digitalimagecorrelation.resources", "costura.de.digitalimagecorrelation.resources.dll.compressed");
	    assemblyNames.Add("de.migradoc.documentobjectmodel.resources", "costura.de.migradoc.documentobjectmodel.resources.dll.compressed");
	    assemblyNames.Add("de.migradoc.rendering.resources", "costura.de.migradoc.rendering.resources.dll.compressed");
	    assemblyNames.Add("de.pdfsharp.charting.resources", "costura.de.pdfsharp.charting.resources.dll.compressed");
	    assemblyNames.Add("de.pdfsharp.resources", "costura.de.pdfsharp.resources.dll.compressed");
	    assemblyNames.Add("digitalimagecorrelation", "costura.digitalimagecorrelation.dll.compressed");
	    assemblyNames.Add("domain.cameras", "costura.domain.cameras.dll.compressed");
	    symbolNames.Add("domain.cameras", "costura.domain.cameras.pdb.compressed");
	    assemblyNames.Add("domain.datatypes", "costura.domain.datatypes.dll.compressed");
	    symbolNames.Add("domain.datatypes", "costura.domain.datatypes.pdb.compressed");
	    assemblyNames.Add("domain", "costura.domain.dll.compressed");
	    assemblyNames.Add("domain.hwdevices", "costura.domain.hwdevices.dll.compressed");
	    symbolNames.Add("domain.hwdevices", "costura.domain.hwdevices.pdb.compressed");
	    symbolNames.Add("domain", "costura.domain.pdb.compressed");
	    assemblyNames.Add("domain.testers", "costura.domain.testers.dll.compressed");
	    symbolNames.Add("domain.testers", "costura.domain.testers.pdb.compressed");
	    assemblyNames.Add("domain.testertypes", "costura.domain.testertypes.dll.compressed");
	    symbolNames.Add("domain.testertypes", "costura.domain.testertypes.pdb.compressed");
	    assemblyNames.Add("expressionevaluator", "costura.expressionevaluator.dll.compressed");
	    assemblyNames.Add("flycapture2managed_v140", "costura.flycapture2managed_v140.dll.compressed");
	    assemblyNames.Add("hasp_net_windows", "costura.hasp_net_windows.dll.compressed");
	    assemblyNames.Add("jetbrains.annotations", "costura.jetbrains.annotations.dll.compressed");
	    assemblyNames.Add("licensemanager", "costura.licensemanager.dll.compressed");
	    symbolNames.Add("licensemanager", "costura.licensemanager.pdb.compressed");
	    assemblyNames.Add("log4net", "costura.log4net.dll.compressed");
	    assemblyNames.Add("managedcameralib", "costura.managedcameralib.dll.compressed");
	    assemblyNames.Add("managedio", "costura.managedio.dll.compressed");
	    assemblyNames.Add("manet", "costura.manet.dll.compressed");
	    assemblyNames.Add("mccdaq", "costura.mccdaq.dll.compressed");
	    assemblyNames.Add("migradoc.documentobjectmodel", "costura.migradoc.documentobjectmodel.dll.compressed");
	    assemblyNames.Add("migradoc.rendering", "costura.migradoc.rendering.dll.compressed");
	    assemblyNames.Add("mv.impact.acquire", "costura.mv.impact.acquire.dll.compressed");
	    assemblyNames.Add("nunit.framework", "costura.nunit.framework.dll.compressed");
	    assemblyNames.Add("oxyplot", "costura.oxyplot.dll.compressed");
	    symbolNames.Add("oxyplot", "costura.oxyplot.pdb.compressed");
	    assemblyNames.Add("oxyplot.windowsforms", "costura.oxyplot.windowsforms.dll.compressed");
	    symbolNames.Add("oxyplot.windowsforms", "costura.oxyplot.windowsforms.pdb.compressed");
	    assemblyNames.Add("patternfinding", "costura.patternfinding.dll.compressed");
	    assemblyNames.Add("patternfinding.interop", "costura.patternfinding.interop.dll.compressed");
	    assemblyNames.Add("pcl.net", "costura.pcl.net.dll.compressed");
	    assemblyNames.Add("pdfsharp", "costura.pdfsharp.dll.compressed");
	    assemblyNames.Add("pdfsharp.charting", "costura.pdfsharp.charting.dll.compressed");
	    assemblyNames.Add("pl.digitalimagecorrelation.resources", "costura.pl.digitalimagecorrelation.resources.dll.compressed");
	    assemblyNames.Add("presenter.base", "costura.presenter.base.dll.compressed");
	    symbolNames.Add("presenter.base", "costura.presenter.base.pdb.compressed");
	    assemblyNames.Add("reportgenerator", "costura.reportgenerator.dll.compressed");
	    assemblyNames.Add("ru.digitalimagecorrelation.resources", "costura.ru.digitalimagecorrelation.resources.dll.compressed");
	    assemblyNames.Add("serialsensordoli", "costura.serialsensordoli.dll.compressed");
	    assemblyNames.Add("sharedcvtypes", "costura.sharedcvtypes.dll.compressed");
	    assemblyNames.Add("qualato.arithmetics", "costura.qualato.arithmetics.dll.compressed");
	    assemblyNames.Add("qualato.geometry", "costura.qualato.geometry.dll.compressed");
	    assemblyNames.Add("spectrumanalysis", "costura.spectrumanalysis.dll.compressed");
	    assemblyNames.Add("spinnakernet_v140", "costura.spinnakernet_v140.dll.compressed");
	    assemblyNames.Add("themevs2003", "costura.themevs2003.dll.compressed");
	    assemblyNames.Add("ueyedotnet", "costura.ueyedotnet.dll.compressed");
	    assemblyNames.Add("ui.controls", "costura.ui.controls.dll.compressed");
	    symbolNames.Add("ui.controls", "costura.ui.controls.pdb.compressed");
	    assemblyNames.Add("ui.charts", "costura.ui.charts.dll.compressed");
	    symbolNames.Add("ui.charts", "costura.ui.charts.pdb.compressed");
	    assemblyNames.Add("unicontrol.net", "costura.unicontrol.net.dll.compressed");
	    assemblyNames.Add("unitransform.net", "costura.unitransform.net.dll.compressed");
	    assemblyNames.Add("utilities", "costura.utilities.dll.compressed");
	    symbolNames.Add("utilities", "costura.utilities.pdb.compressed");
	    assemblyNames.Add("weifenluo.winformsui.docking", "costura.weifenluo.winformsui.docking.dll.compressed");
	    assemblyNames.Add("xenics.xeneth", "costura.xenics.xeneth.dll.compressed");
	    assemblyNames.Add("xiapi.netx64", "costura.xiapi.netx64.dll.compressed");
	    assemblyNames.Add("zh.digitalimagecorrelation.resources", "costura.zh.digitalimagecorrelation.resources.dll.compressed");
    }

    /// <summary>
    /// A missing culture becomes the empty string, so it compares equal to the invariant culture,
    /// whose Name is also empty.
    /// </summary>
    static string CultureToString(CultureInfo culture)
    {
	    if (culture == null) return "";
	    return culture.Name;
    }

    /// <summary>
    /// Returns the first loaded assembly whose simple name and culture match, ignoring case, or
    /// null; version and public key are not compared, so any loaded version is accepted.
    /// </summary>
    static Assembly ReadExistingAssembly(AssemblyName name)
    {
	    var currentDomain = AppDomain.CurrentDomain;
	    var assemblies = currentDomain.GetAssemblies();

	    foreach (var assembly in assemblies)
	    {
		    var assemblyName = assembly.GetName();
		    var requestedCulture = CultureToString(name.CultureInfo);
		    var assemblyCulture = CultureToString(assemblyName.CultureInfo);
		    var areSameName = string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase);
		    var areSameCulture = string.Equals(assemblyCulture, requestedCulture, StringComparison.InvariantCultureIgnoreCase);

		    if (areSameName && areSameCulture)
		    {
			    return assembly;
		    }

	    }

	    return null;
    }

    /// <summary>
    /// Writes exactly the count each Read returns and stops when Read returns 0 at end of stream.
    /// </summary>
    static void CopyTo(Stream source, Stream destination) 
    {
	    int count;
	    var buffer = new byte[81920];
	    while((count = source.Read(buffer,0,buffer.Length)) != 0)  
	    {
		    destination.Write(buffer, 0, count);
	    }
    }

    /// <summary>
    /// A name ending in .compressed is inflated into a MemoryStream that the caller owns, and the
    /// resource and Deflate streams are disposed here; other names return the raw resource stream.
    /// </summary>
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    static Stream LoadStream(string fullname)
    {
	    var executingAssembly = Assembly.GetExecutingAssembly();
	    if (fullname.EndsWith(".compressed"))
	    {
		    using (var stream = executingAssembly.GetManifestResourceStream(fullname))
		    using (var compressStream = new DeflateStream(stream, CompressionMode.Decompress))
		    {
			    var memStream = new MemoryStream();
			    CopyTo(compressStream, memStream);
			    // Rewinding is needed, otherwise the caller would start reading at the end and get
			    // no bytes.
			    memStream.Position = 0;
			    return memStream;
		    }
		}
	    return executingAssembly.GetManifestResourceStream(fullname);
    }

    /// <summary>
    /// Null means the table has no entry for the name, which callers treat as not embedded.
    /// </summary>
    static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
    {
	    string resourceName;
	    if (resourceNames.TryGetValue(name, out resourceName))
	    {
		    return LoadStream(resourceName);
	    }
	    return null;
    }

    /// <summary>
    /// Sizes the buffer from stream.Length, so the stream must report a length, as the inflated
    /// MemoryStream does.
    /// </summary>
    static byte[] ReadStream(Stream stream)
    {
	    var buffer = new byte[stream.Length];
	    stream.Read(buffer, 0, buffer.Length);
	    return buffer;
    }

    /// <summary>
    /// Returns null only when no assembly resource is mapped for the computed key.
    /// </summary>
    static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
    {
        // Example: PdfSharp.resources requested with culture de becomes pdfsharp.resources, then
        // de.pdfsharp.resources, a key listed above; the culture name keeps its casing, which is
        // why keys such as cs-CZ appear mixed-case.
        var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
	    if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
	    {
		    assemblyName = string.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyName);
	    }

	    byte[] assemblyData;
	    using (var stream = LoadStream(assemblyNames, assemblyName))
	    {
		    if (stream == null)
		    {
			    return null;
		    }
		    assemblyData = ReadStream(stream);
	    }

	    // A using block accepts a null stream, so a name without symbols falls through to the
	    // plain load below.
	    using (var stream = LoadStream(symbolNames, assemblyName))
	    {
		    if (stream != null)
		    {
			    var symbolData = ReadStream(stream);
			    return Assembly.Load(assemblyData, symbolData);
		    }
	    }

	    return Assembly.Load(assemblyData);
    }

    /// <summary>
    /// Returning null leaves the request unresolved by this handler.
    /// </summary>
    public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
    {
	    // The lock covers only the cache lookup; searching and loading run outside it.
	    lock(nullCacheLock)
	    {
		    if (nullCache.ContainsKey(e.Name))
		    {
			    return null;
		    }
	    }

	    // e.Name may include version, culture and public key token; the miss cache keys on the
	    // whole string, while the lookups below use only the simple name and culture.
	    var requestedAssemblyName = new AssemblyName(e.Name);

	    var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
	    if (existingAssembly != null)
	    {
		    return existingAssembly;
	    }

	    // Reached only when no loaded assembly matched by name and culture.
	    var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
	    if (assembly == null)
	    {
		    lock(nullCacheLock)
		    {
				nullCache[e.Name] = true;
		    }
			// The VS designer does not always produce an assembly full name matching the assembly name, as an example:
			// after updating a project to a newer framework, the designer may try to use an older version of a dependency
			// In case of suspect, return the loaded assembly regardless of its version
			if (requestedAssemblyName.Flags == AssemblyNameFlags.Retargetable)
			{
				assembly = Assembly.Load(requestedAssemblyName);
			}
	    }
		return assembly;
    }

    /// <summary>
    /// Interlocked.Exchange stores 1 and returns the previous value, so only the first of any
    /// number of calls, concurrent ones included, subscribes the handler, and later calls return
    /// without adding it twice.
    /// </summary>
    public static void Attach()
    {
        if (Interlocked.Exchange(ref isAttached, 1) == 1)
        {
            return;
        }

        AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
    }
}
}
