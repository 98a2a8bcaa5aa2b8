/*
 * Processor description read by property name from the first Win32_Processor instance; when the
 * class cannot be read, every member stays null.
 */
namespace Terminal.Sdk.Models
{
   public class DeviceProcessor
   {
      public string Caption { get; set; }
      public string DeviceID { get; set; }
      public string Manufacturer { get; set; }
      public string MaxClockSpeed { get; set; }
      public string Name { get; set; }
      public string SocketDesignation { get; set; }
   }
}
