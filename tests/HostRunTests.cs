using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class HostRunTests : IDisposable
{
    /// <summary>
    /// Expected text after each call name on a line of output; the leading space separates it from
    /// the name.
    /// </summary>
    const string Values = " Entwaesserungselement_1 0d30ee67ab834fc29a38f950ce84108a 10.4.524.0";
    readonly string host = NewFolder(), library = NewFolder();
    string Template => Path.Combine(host, "ProxyDllTemplate.tpl");
    string Proxy => Path.Combine(library, "0d30ee67ab834fc29a38f950ce84108a_Proxy.dll");

    public HostRunTests()
    {
        Copy("Host.exe", host);
        Copy("ProxyDllTemplate.tpl", host);
        Copy("Subassembly.dll", library);
    }

    public void Dispose()
    {
        Directory.Delete(host, true);
        Directory.Delete(library, true);
    }

    static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    static void Copy(string file, string folder) =>
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));

    (int code, string output, string error) Run()
    {
        // The host's two arguments are the library path and the type name to load from it.
        var start = new ProcessStartInfo("mono", $"\"{host}/Host.exe\" \"{library}/Subassembly.dll\" Subassembly.Entwaesserungselement_1")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        using (var process = Process.Start(start))
        {
            // Reading standard output asynchronously while standard error is read to the end keeps
            // either pipe from filling and blocking the child.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output.Result, error);
        }
    }

    void Fails(params string[] expected)
    {
        var (code, _, error) = Run();
        Assert.NotEqual(0, code);
        foreach (var text in expected)
            Assert.Contains(text, error);
    }

    [Fact]
    public void TheFourCallsReachTheProxy()
    {
        var (code, output, _) = Run();
        Assert.Equal(0, code);
        Assert.Equal(new[] { "GetInputParameters", "GetOutputParameters", "GetLogicalNames", "Draw" }.Select(call => call + Values),
            output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        Assert.True(File.Exists(Proxy));
        Assert.False(File.Exists(Path.Combine(host, Path.GetFileName(Proxy))));
    }

    [Fact]
    public void RebuildsOnlyWhenTheTemplateIsNewer()
    {
        Run();
        // Renaming the Draw output to Paint shows which build of the proxy ran.
        File.WriteAllText(Template, File.ReadAllText(Template).Replace("Print(\"Draw\")", "Print(\"Paint\")"));
        var time = new DateTime(2026, 1, 1);
        // With equal write times the template is not newer, so the old proxy still prints Draw.
        File.SetLastWriteTime(Proxy, time);
        File.SetLastWriteTime(Template, time);
        Assert.Contains("Draw" + Values, Run().output);
        // One second newer is enough to trigger a rebuild.
        File.SetLastWriteTime(Template, time.AddSeconds(1));
        Assert.Contains("Paint" + Values, Run().output);
        // Without a template the existing proxy is still used.
        File.Delete(Template);
        Assert.Contains("Paint" + Values, Run().output);
    }

    [Fact]
    public void ErrorPaths()
    {
        var template = File.ReadAllText(Template);
        File.Delete(Template);
        Fails("TypeInitializationException", "ProxyDllTemplate.tpl");
        File.WriteAllText(Template, template);
        Run();
        File.WriteAllText(Template, "not C#");
        // Making the broken template newer forces the next run to compile it.
        File.SetLastWriteTime(Template, File.GetLastWriteTime(Proxy).AddSeconds(1));
        Fails("Failed to compile assembly from source!");
        Assert.False(File.Exists(Proxy));
    }
}
