/*
 * Contract for device information: a persistent device GUID, a MAC address, six hardware and
 * system description models, and a check that Win32_Process instances can be read.
 */
using System;
using Terminal.Sdk.Models;

namespace Terminal.Sdk.Interfaces
{
   public interface IDeviceService
   {
      Guid TryGetDeviceGuid();
      string TryGetMacAddress();
      DeviceProcessor GetDeviceProcessor();
      DeviceSystemEnclosure GetDeviceSystemEnclosure();
      DeviceComputerSystem GetDeviceComputerSystem();
      DeviceOperatingSystem GetDeviceOperatingSystem();
      DeviceDiskDrive GetDeviceDiskDrive();
      DeviceBIOS GetDeviceBIOS();
      bool CheckAccessWin32ProcessInstances();
   }
}
