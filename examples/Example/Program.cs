// A COM client's part: calls the IPDFLauncher member named by the first argument with the other
// arguments, late-bound as a script does, and prints what comes back.
using System;
using System.Linq;
using System.Reflection;

class Program
{
    static void Main(string[] args)
    {
        try
        {
            // Every argument goes as a string, so the named member must take only string
            // parameters, matching in count.
            Console.WriteLine(typeof(PDFLauncher.IPDFLauncher).GetMethod(args[0]).Invoke(new PDFLauncher.PDFLauncher(), args.Skip(1).ToArray()));
        }
        catch (TargetInvocationException ex)
        {
            Console.WriteLine(ex.InnerException.Message);
            Environment.ExitCode = 1;
        }
    }
}
