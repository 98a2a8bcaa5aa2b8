/*
 * Tests TryGetDeviceGuid against the machine-wide VersionControl folder. A fresh non-empty GUID is
 * expected to be written to data/context as its 16 raw bytes. Later calls should return that GUID
 * unchanged, even while another handle holds the file open. A context file of the wrong length
 * should be replaced, and a plain file blocking the folder path should give Guid.Empty.
 */
using Serilog.Core;
using System;
using System.IO;
using Terminal.Sdk.Services;
using Xunit;

namespace Terminal.Sdk.Tests
{
   /// <summary>
   /// Works on the machine-wide folder itself (root needed); each test moves an existing one aside and puts it back.
   /// </summary>
   public class DeviceGuidTests : IDisposable
   {
      private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VersionControl");
      private static readonly string ContextFile = Path.Combine(Root, "data", "context");
      private readonly string _saved = Root + ".saved-by-tests";
      private readonly DeviceService _service = new DeviceService(Logger.None);

      public DeviceGuidTests()
      {
         if (Directory.Exists(Root)) Directory.Move(Root, _saved);
      }

      public void Dispose()
      {
         // Clears whatever a test left, including the plain file that
         // FileInPlaceOfFolderGivesEmptyGuid creates, so the saved folder can be moved back into
         // place.
         if (Directory.Exists(Root)) Directory.Delete(Root, true);
         if (File.Exists(Root)) File.Delete(Root);
         if (Directory.Exists(_saved)) Directory.Move(_saved, Root);
      }

      [Fact]
      public void CreatesGuidOnceAndKeepsItInContextFile()
      {
         var first = _service.TryGetDeviceGuid();

         Assert.NotEqual(Guid.Empty, first);
         Assert.Equal(first.ToByteArray(), File.ReadAllBytes(ContextFile));
         Assert.Equal(first, _service.TryGetDeviceGuid());
         // Holding a read handle checks that a later call still returns the same GUID and does not
         // need to rewrite the file.
         using (File.OpenRead(ContextFile))
         {
            Assert.Equal(first, _service.TryGetDeviceGuid());
         }
         Assert.Equal(first.ToByteArray(), File.ReadAllBytes(ContextFile));
      }

      [Fact]
      public void ShortContextFileIsReplacedByNewGuid()
      {
         Directory.CreateDirectory(Path.GetDirectoryName(ContextFile));
         // Ten bytes are fewer than the 16 a GUID needs, so the test expects them to be discarded
         // and overwritten with a new GUID.
         File.WriteAllBytes(ContextFile, new byte[10]);

         var result = _service.TryGetDeviceGuid();

         Assert.NotEqual(Guid.Empty, result);
         Assert.Equal(result.ToByteArray(), File.ReadAllBytes(ContextFile));
      }

      [Fact]
      public void FileInPlaceOfFolderGivesEmptyGuid()
      {
         // A file at the Root path makes it impossible to create the VersionControl folder and its
         // data subfolder beneath it.
         File.WriteAllText(Root, "");

         Assert.Equal(Guid.Empty, _service.TryGetDeviceGuid());
      }
   }
}
