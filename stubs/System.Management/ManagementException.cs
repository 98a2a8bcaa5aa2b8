// Stand-in for WMI (System.Management) off Windows: answers from the text files in the folder that WMI_REPOSITORY names.
namespace System.Management
{
   public class ManagementException : Exception
   {
      public ManagementException(string message) : base(message)
      {
      }
   }
}
