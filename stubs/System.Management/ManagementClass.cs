// Stand-in for WMI (System.Management) off Windows: answers from the text files in the folder that WMI_REPOSITORY names.
namespace System.Management
{
   public class ManagementClass : IDisposable
   {
      private readonly string _className;

      public ManagementClass(string className)
      {
         _className = className;
      }

      public ManagementObjectCollection GetInstances() => new ManagementObjectCollection(_className);

      public void Dispose()
      {
      }
   }
}
