/*
 * Linux-only test. It collects every /sys/class/net interface whose operstate is up and uppercases
 * each address. It expects TryGetMacAddress to return one of them as colon-separated uppercase hex
 * pairs.
 */
using Serilog.Core;
using System.IO;
using System.Linq;
using Terminal.Sdk.Services;
using Xunit;

namespace Terminal.Sdk.Tests
{
   public class MacAddressTests
   {
      [Fact]
      public void ReturnsAddressOfUpInterface()
      {
         var upAddresses = Directory.GetDirectories("/sys/class/net")
            .Where(nic => File.ReadAllText(Path.Combine(nic, "operstate")).Trim() == "up")
            .Select(nic => File.ReadAllText(Path.Combine(nic, "address")).Trim().ToUpperInvariant());

         var result = new DeviceService(Logger.None).TryGetMacAddress();

         Assert.Matches("^[0-9A-F]{2}(:[0-9A-F]{2})*$", result);
         Assert.Contains(result, upAddresses);
      }
   }
}
