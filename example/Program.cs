/*
 * Builds a console Serilog logger and passes it to DeviceService. It then logs each IDeviceService
 * query in turn: the device GUID, the MAC address, six hardware or system descriptions, and
 * whether Win32_Process instances can be read.
 */
using Serilog;
using Terminal.Sdk.Interfaces;
using Terminal.Sdk.Services;

namespace Terminal.Sdk.Example
{
   public static class Program
   {
      public static void Main()
      {
         ILogger logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
         IDeviceService service = new DeviceService(logger);

         logger.Information("DeviceGuid: {DeviceGuid}", service.TryGetDeviceGuid());
         logger.Information("MacAddress: {MacAddress}", service.TryGetMacAddress());
         // The @ operator makes Serilog destructure the returned model into its properties instead
         // of logging its ToString() text.
         logger.Information("Processor: {@Processor}", service.GetDeviceProcessor());
         logger.Information("SystemEnclosure: {@SystemEnclosure}", service.GetDeviceSystemEnclosure());
         logger.Information("ComputerSystem: {@ComputerSystem}", service.GetDeviceComputerSystem());
         logger.Information("OperatingSystem: {@OperatingSystem}", service.GetDeviceOperatingSystem());
         logger.Information("DiskDrive: {@DiskDrive}", service.GetDeviceDiskDrive());
         logger.Information("BIOS: {@BIOS}", service.GetDeviceBIOS());
         logger.Information("Win32_Process access: {Access}", service.CheckAccessWin32ProcessInstances());
      }
   }
}
