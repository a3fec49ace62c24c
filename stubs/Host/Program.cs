// Stand-in for the CAD host program: loads a subassembly library and makes the calls the host makes when one is inserted.
using System;
using System.Reflection;

static class Program
{
    static void Main(string[] args)
    {
        var type = Assembly.LoadFrom(args[0]).GetType(args[1], true);
        var subassembly = Activator.CreateInstance(type, true);
        foreach (var name in new[] { "GetInputParameters", "GetOutputParameters", "GetLogicalNames", "Draw" })
            type.GetMethod(name).Invoke(subassembly, null);
    }
}
