// Stand-in for WMI (System.Management) off Windows: answers from the text files in the folder that WMI_REPOSITORY names.
namespace System.Management
{
   public class ManagementClass
   {
      private readonly string _className;

      public ManagementClass(string className)
      {
         _className = className;
      }

      public ManagementObjectCollection GetInstances() => new ManagementObjectCollection(_className);
   }
}
