/*
 * Entry point creates a management console and runs its loop until input ends.
 */
namespace Lormevex.Management.ConsoleManager
{
    class Program
    {
        static void Main()
        {
            var managementConsole = new ManagementConsole();
            managementConsole.Run();
        }
    }
}
