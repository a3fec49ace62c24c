// Stand-in for the host's proxy template: the subassembly fills in the placeholders and compiles it into its proxy library.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public void Draw() { Print("Draw"); }
        public void GetLogicalNames() { Print("GetLogicalNames"); }
        public void GetInputParameters() { Print("GetInputParameters"); }
        public void GetOutputParameters() { Print("GetOutputParameters"); }

        static void Print(string method)
        {
            System.Console.WriteLine(method + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
        }
    }
}
