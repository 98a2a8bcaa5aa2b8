/*
 * BIOS description filled from the first Win32_BIOS instance; a property that cannot be read stays
 * null.
 */
namespace Terminal.Sdk.Models
{
   public class DeviceBIOS
   {
      public string SMBIOSBIOSVersion { get; set; }
      public string Manufacturer { get; set; }
      public string Name { get; set; }
      public string SerialNumber { get; set; }
      public string Version { get; set; }
   }
}
