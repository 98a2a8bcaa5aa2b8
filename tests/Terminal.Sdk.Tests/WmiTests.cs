/*
 * Tests the WMI-backed DeviceService getters. Each test gets its own temporary folder, points
 * WMI_REPOSITORY at it, and writes one file per class as Property=Value lines, with instances
 * separated by blank lines. The tests expect each model to be filled only from the first instance.
 * A missing property should leave only that member null, and a class with no file should give an
 * object whose members are all null. The process-access check should be true only when
 * Win32_Process has at least one instance.
 */
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Terminal.Sdk.Models;
using Terminal.Sdk.Services;
using Xunit;

namespace Terminal.Sdk.Tests
{
   /// <summary>
   /// Each test writes its own WMI_REPOSITORY folder for the System.Management stand-in.
   /// </summary>
   public class WmiTests : IDisposable
   {
      private readonly DirectoryInfo _repository = Directory.CreateTempSubdirectory();
      private readonly DeviceService _service = new DeviceService(Logger.None);

      public WmiTests()
      {
         // Set in the constructor, before any query runs, because ManagementObjectCollection reads
         // the variable each time it is built.
         Environment.SetEnvironmentVariable("WMI_REPOSITORY", _repository.FullName);
      }

      public void Dispose()
      {
         Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
         _repository.Delete(true);
      }

      private void Write(string className, params string[] lines) =>
         File.WriteAllLines(Path.Combine(_repository.FullName, className), lines);

      [Fact]
      public void EachDeviceIsReadFromFirstInstanceOfItsClass()
      {
         var devices = new Dictionary<string, Func<object>>
         {
            ["Win32_Processor"] = _service.GetDeviceProcessor,
            ["Win32_SystemEnclosure"] = _service.GetDeviceSystemEnclosure,
            ["Win32_ComputerSystem"] = _service.GetDeviceComputerSystem,
            ["Win32_OperatingSystem"] = _service.GetDeviceOperatingSystem,
            ["Win32_DiskDrive"] = _service.GetDeviceDiskDrive,
            ["Win32_BIOS"] = _service.GetDeviceBIOS
         };
         foreach (var (className, get) in devices)
         {
            // Reflection on the getter's return type lists the model's properties, so the written
            // files follow the models without naming each member.
            var properties = get.Method.ReturnType.GetProperties();
            // For Win32_BIOS, the first instance holds Name=Win32_BIOS.Name and so on for each
            // member, then comes a blank line, then a second instance with every value set to
            // second; only the first instance's values may appear.
            Write(className, properties.Select(p => $"{p.Name}={className}.{p.Name}")
               .Append("").Concat(properties.Select(p => $"{p.Name}=second")).ToArray());

            var device = get();

            Assert.All(properties, p => Assert.Equal($"{className}.{p.Name}", p.GetValue(device)));
         }
      }

      [Fact]
      public void MissingPropertyLeavesOnlyItNull()
      {
         Write("Win32_BIOS", "SMBIOSBIOSVersion=1401", "Manufacturer=AMI", "Name=1401", "SerialNumber=42");

         var bios = _service.GetDeviceBIOS();

         Assert.Null(bios.Version);
         Assert.Equal(new[] { "1401", "AMI", "1401", "42" }, new[] { bios.SMBIOSBIOSVersion, bios.Manufacturer, bios.Name, bios.SerialNumber });
      }

      [Fact]
      public void ClassWithoutFileGivesEmptyObject()
      {
         var processor = _service.GetDeviceProcessor();

         Assert.NotNull(processor);
         Assert.All(typeof(DeviceProcessor).GetProperties(), p => Assert.Null(p.GetValue(processor)));
      }

      [Theory]
      [InlineData(new[] { "Name=System", "ProcessId=4", "", "Name=explorer.exe", "ProcessId=5120" }, true)]
      [InlineData(new string[0], false)]
      [InlineData(null, false)]
      public void ProcessAccessNeedsInstances(string[] processes, bool expected)
      {
         // An empty array writes an empty file, which parses to zero instances. Null writes no
         // file, so the class cannot be read at all. Both cases expect false.
         if (processes != null) Write("Win32_Process", processes);

         Assert.Equal(expected, _service.CheckAccessWin32ProcessInstances());
      }
   }
}
