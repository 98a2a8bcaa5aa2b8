/*
 * Operating-system description filled from the first Win32_OperatingSystem instance, with each
 * member matched to the WMI property of the same name.
 */
namespace Terminal.Sdk.Models
{
   public class DeviceOperatingSystem
   {
      public string OperatingSystem { get; set; }
      public string Organization { get; set; }
      public string BuildNumber { get; set; }
      public string RegisteredUser { get; set; }
      public string SerialNumber { get; set; }
      public string Version { get; set; }
   }
}
