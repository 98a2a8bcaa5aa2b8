/*
 * Wraps one WMI ManagementObject so that DeviceExtensions.TryGetValue can read its properties as
 * strings.
 */
using System.Management;

namespace Terminal.Sdk.Models
{
   public class DeviceObject
   {
      public ManagementObject ManagementObject { get; set; }
   }
}
