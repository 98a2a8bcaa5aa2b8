/*
 * Gathers identifying data about a Windows machine: a device GUID kept as 16 raw bytes in a file
 * under the machine-wide application data folder, a MAC address from the network adapters, and a
 * single WMI record each for processor, enclosure, computer system, OS, disk and BIOS. Each WMI
 * getter passes a class name and a mapping lambda to TryGetDevice, which queries WMI, wraps the
 * first result in a DeviceObject and lets the lambda read named properties through TryGetValue.
 * The GUID is read from the file first, and only when that fails is a new one generated and
 * written. Public methods log failures and return a fallback (Guid.Empty, string.Empty, false or
 * an empty model) instead of throwing.
 */
using Serilog;
using System;
using System.IO;
using System.Linq;
using Terminal.Sdk.Extensions;
using Terminal.Sdk.Interfaces;
using Terminal.Sdk.Models;
using System.Management;
using System.Net.NetworkInformation;

namespace Terminal.Sdk.Services
{
   public class DeviceService : IDeviceService
   {
      private readonly ILogger _logger;
      
      /// <summary>
      /// Built from CommonApplicationData rather than a per-user folder, so every user account on
      /// the machine reads the same context file and gets the same device GUID.
      /// </summary>
      private string DataStoragePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VersionControl", "data");
      
      /// <summary>
      /// The file holds nothing but the 16 bytes from Guid.ToByteArray, with no header or version
      /// marker.
      /// </summary>
      private string ContextFile => Path.Combine(DataStoragePath, "context");

      public DeviceService(ILogger logger)
      {
         _logger = logger;
      }
      
      /// <summary>
      /// Callers should treat Guid.Empty as "no identifier"; the catch here covers exceptions
      /// raised outside the inner try blocks of GetContext and SaveContext.
      /// </summary>
      public Guid TryGetDeviceGuid()
      {
         try
         {
            var result = GetOrCreateDeviceKey();
            _logger.Warning("[DeviceService]: DeviceGuid: {DeviceGuid}", result);
            return result;
         }
         catch (Exception exception)
         {
            _logger.Error(exception, "[DeviceService]: {Message}", exception.Message);
            return Guid.Empty;
         }
      }

      /// <summary>
      /// Returns null when no interface with a hardware address is up besides loopback, and
      /// string.Empty only when enumeration throws.
      /// </summary>
      public string TryGetMacAddress()
      {
         // Adapters with no hardware address give an empty byte array and are dropped by the
         // Length check; each byte is formatted as two hex digits, so bytes 0x00, 0x1A, 0x2B
         // become "00:1A:2B".
         try
         {
            // Sorting the formatted addresses makes the choice independent of enumeration order,
            // e.g. "0A:1B:..." wins over "3C:4D:...".
            return NetworkInterface.GetAllNetworkInterfaces()
               .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
               .Select(item => item.GetPhysicalAddress().GetAddressBytes().Select(address => address.ToString("X2")).ToArray())
               .Where(item => item.Length > 0)
               .Select(item => string.Join(":", item))
               .OrderBy(item => item).FirstOrDefault();
         }
         catch (Exception exception)
         {
            _logger.Error(exception, "[DeviceService]: {Message}", exception.Message);
            return string.Empty;
         }
      }
      
      /// <summary>
      /// Получить информацию о процессоре
      /// </summary>
      public DeviceProcessor GetDeviceProcessor()
      {
         // WMI property names come from nameof on the model, so renaming a model property changes
         // which WMI property is read. FirstOrDefault in TryGetDevice means a machine with several
         // processors reports only the first one WMI returns.
         return TryGetDevice("Win32_Processor", device => new DeviceProcessor
         {
            Caption = device.TryGetValue(nameof(DeviceProcessor.Caption), _logger),
            DeviceID = device.TryGetValue(nameof(DeviceProcessor.DeviceID), _logger),
            Manufacturer = device.TryGetValue(nameof(DeviceProcessor.Manufacturer), _logger),
            MaxClockSpeed = device.TryGetValue(nameof(DeviceProcessor.MaxClockSpeed), _logger),
            Name = device.TryGetValue(nameof(DeviceProcessor.Name), _logger),
            SocketDesignation = device.TryGetValue(nameof(DeviceProcessor.SocketDesignation), _logger)
         });
      }
      
      /// <summary>
      /// Получить информацию о корпусе
      /// </summary>
      public DeviceSystemEnclosure GetDeviceSystemEnclosure()
      {
         return TryGetDevice("Win32_SystemEnclosure", device => new DeviceSystemEnclosure
         {
            Manufacturer = device.TryGetValue(nameof(DeviceSystemEnclosure.Manufacturer), _logger),
            Model = device.TryGetValue(nameof(DeviceSystemEnclosure.Model), _logger),
            LockPresent = device.TryGetValue(nameof(DeviceSystemEnclosure.LockPresent), _logger),
            SerialNumber = device.TryGetValue(nameof(DeviceSystemEnclosure.SerialNumber), _logger),
            SMBIOSAssetTag = device.TryGetValue(nameof(DeviceSystemEnclosure.SMBIOSAssetTag), _logger),
            SecurityStatus = device.TryGetValue(nameof(DeviceSystemEnclosure.SecurityStatus), _logger)
         });
      }
      
      /// <summary>
      /// Получить информацию о компьютерной системе
      /// </summary>
      public DeviceComputerSystem GetDeviceComputerSystem()
      {
         return TryGetDevice("Win32_ComputerSystem", device => new DeviceComputerSystem
         {
            Domain = device.TryGetValue(nameof(DeviceComputerSystem.Domain), _logger),
            Manufacturer = device.TryGetValue(nameof(DeviceComputerSystem.Manufacturer), _logger),
            Model = device.TryGetValue(nameof(DeviceComputerSystem.Model), _logger),
            Name = device.TryGetValue(nameof(DeviceComputerSystem.Name), _logger),
            PrimaryOwnerName = device.TryGetValue(nameof(DeviceComputerSystem.PrimaryOwnerName), _logger),
            TotalPhysicalMemory = device.TryGetValue(nameof(DeviceComputerSystem.TotalPhysicalMemory), _logger)
         });
      }
      
      /// <summary>
      /// Получить информацию об ОС
      /// </summary>
      public DeviceOperatingSystem GetDeviceOperatingSystem()
      {
         return TryGetDevice("Win32_OperatingSystem", device => new DeviceOperatingSystem
         {
            OperatingSystem = device.TryGetValue(nameof(DeviceOperatingSystem.OperatingSystem), _logger),
            Organization = device.TryGetValue(nameof(DeviceOperatingSystem.Organization), _logger),
            BuildNumber = device.TryGetValue(nameof(DeviceOperatingSystem.BuildNumber), _logger),
            RegisteredUser = device.TryGetValue(nameof(DeviceOperatingSystem.RegisteredUser), _logger),
            SerialNumber = device.TryGetValue(nameof(DeviceOperatingSystem.SerialNumber), _logger),
            Version = device.TryGetValue(nameof(DeviceOperatingSystem.Version), _logger)
         });
      }

      /// <summary>
      /// Получить информцию о дисках
      /// </summary>
      public DeviceDiskDrive GetDeviceDiskDrive()
      {
         // Only the first Win32_DiskDrive instance WMI returns is described, so machines with
         // several disks report only one.
         return TryGetDevice("Win32_DiskDrive", device => new DeviceDiskDrive
         {
            Partitions = device.TryGetValue(nameof(DeviceDiskDrive.Partitions), _logger),
            DeviceID = device.TryGetValue(nameof(DeviceDiskDrive.DeviceID), _logger),
            Model = device.TryGetValue(nameof(DeviceDiskDrive.Model), _logger),
            Size = device.TryGetValue(nameof(DeviceDiskDrive.Size), _logger),
            Caption = device.TryGetValue(nameof(DeviceDiskDrive.Caption), _logger),
            SerialNumber = device.TryGetValue(nameof(DeviceDiskDrive.SerialNumber), _logger)
         });
      }
      
      /// <summary>
      /// Получить информацию о BIOS
      /// </summary>
      public DeviceBIOS GetDeviceBIOS()
      {
         return TryGetDevice("Win32_BIOS", device => new DeviceBIOS
         {
            SMBIOSBIOSVersion = device.TryGetValue(nameof(DeviceBIOS.SMBIOSBIOSVersion), _logger),
            Manufacturer = device.TryGetValue(nameof(DeviceBIOS.Manufacturer), _logger),
            Name = device.TryGetValue(nameof(DeviceBIOS.Name), _logger),
            SerialNumber = device.TryGetValue(nameof(DeviceBIOS.SerialNumber), _logger),
            Version = device.TryGetValue(nameof(DeviceBIOS.Version), _logger)
         });
      }

      /// <summary>
      /// Returns true only when the Win32_Process class can be enumerated and has at least one
      /// instance. A ManagementException, such as a WMI access failure, returns false without
      /// logging, while any other exception is logged first.
      /// </summary>
      public bool CheckAccessWin32ProcessInstances()
      {
         try
         {
            const string className = "Win32_Process";
            using var managementClass = new ManagementClass(className);
            using var instances = managementClass.GetInstances();
            if (instances == null) return false;
            if (instances.Count <= 0) return false;
            return true;
         }
         catch (ManagementException)
         {
            return false;
         }
         catch (Exception exception)
         {
            _logger.Error(exception, "[DeviceService]: {Message}.\n Класс: Win32_Process", exception.Message);
            return false;
         }
      }
      
      #region private methods

      /// <summary>
      /// The new() constraint lets a failure return an empty TResult, so callers always get a
      /// non-null object whose properties may be unset. The class name is placed directly into the
      /// WQL text, and each caller here passes a fixed literal.
      /// </summary>
      private TResult TryGetDevice<TResult>(string className, Func<DeviceObject, TResult> func) where TResult : class, new()
      {
         var querySelect = $"SELECT * FROM {className}";
         try
         {
            using var searcher = new ManagementObjectSearcher(querySelect);
            using var collection = searcher.Get();
            // Only the first object is disposed here; the rest are left to the collection, which
            // is itself disposed.
            using var managementObject = collection.OfType<ManagementObject>().FirstOrDefault();
#pragma warning disable CA1508
            if(managementObject != null)
            {
               var result = func.Invoke(new DeviceObject { ManagementObject = managementObject });
               _logger.Information("[Debug] Найдено устройство: {@Device}.\n  Для поиска использован запрос: {Query}", result, querySelect);
               return result;
            }

            // A query that returns no instances is turned into an exception so that it goes
            // through the same catch, is logged with the query text and ends with the empty
            // default result.
            throw new Exception("Query: " + querySelect);
         }
         catch (Exception exception)
         {
            _logger.Error(exception, "[DeviceService]: {Message}.\n  Для поиска использован запрос: {Query}", exception.Message, querySelect);
            return new TResult { };
         }
      }

      /// <summary>
      /// The identifier stays stable only after a successful write: if SaveContext fails, this
      /// returns Guid.Empty, and the next call generates a different GUID.
      /// </summary>
      private Guid GetOrCreateDeviceKey()
      {
         // Any read failure counts as "no context". For example, a file holding only 10 bytes
         // makes ReadBytes return 10 bytes, the Guid constructor throws because it needs 16, and a
         // fresh GUID then overwrites the file.
         var context = GetContext();
         if (context != null) return context.DeviceId;

         context = new DeviceContext
         {
            DeviceId = Guid.NewGuid()
         };

         context = SaveContext(context);
         return context != null ? context.DeviceId : Guid.Empty;
      }

      private DeviceContext GetContext()
      {
         try
         {
            // On first run the file does not exist, so File.Open throws and an error is logged
            // before a new identifier is created. FileShare.Read lets other readers open the file
            // at the same time.
            using var stream = File.Open(ContextFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var binaryReader = new BinaryReader(stream);
            return new DeviceContext
            {
               DeviceId = new Guid(binaryReader.ReadBytes(16))
            };
         }
         catch (Exception exception)
         {
            _logger.Error(exception, exception.Message);
            return null;
         }
      }

      /// <summary>
      /// Holds only the device identifier that is persisted to the context file.
      /// </summary>
      private class DeviceContext
      {
         public Guid DeviceId { get; set; }
      }

      private DeviceContext SaveContext(DeviceContext context)
      {
         // The result of TryCreateDirectoryWithFullAccess is not checked. If the directory is
         // still missing, File.Open below throws, the error is logged and null is returned.
         if (!Directory.Exists(DataStoragePath))
            DataStoragePath.TryCreateDirectoryWithFullAccess(_logger);

         try
         {
            // FileMode.Create truncates any existing file, so a corrupt or short file is replaced
            // by exactly 16 fresh bytes.
            using var stream = File.Open(ContextFile, FileMode.Create);
            using var binaryWriter = new BinaryWriter(stream);
            binaryWriter.Write(context.DeviceId.ToByteArray());
            return context;
         }
         catch (Exception exception)
         {
            _logger.Error(exception, exception.Message);
            return null;
         }
      }

      #endregion private methods
   }
}
