/*
 * Two extension helpers that log a failure and return a fallback value instead of throwing.
 * TryCreateDirectoryWithFullAccess creates the folder, or reuses an existing one, and opens it to
 * everyone. On Windows it does this with an ACL rule, elsewhere with rwx mode for user, group and
 * other, and it returns false on any error. TryGetValue reads one property of the ManagementObject
 * that a DeviceObject wraps and returns it as a string.
 */
using Serilog;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Terminal.Sdk.Models;

namespace Terminal.Sdk.Extensions
{
   public static class DeviceExtensions
   {
      /// <summary>
      /// Создать папку с полным доступом для всех учётных записей
      /// </summary>
      public static bool TryCreateDirectoryWithFullAccess(this string path, ILogger logger)
      {
         try
         {
            var directory = Directory.CreateDirectory(path);
            if (OperatingSystem.IsWindows())
            {
               var security = directory.GetAccessControl();
               // The World SID with container and object inheritance gives full control to
               // subfolders and files created inside later, not only to this folder.
               security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                  FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                  PropagationFlags.None, AccessControlType.Allow));
               // Rules added to the security object take effect only once they are written back to
               // the directory here.
               directory.SetAccessControl(security);
            }
            else
            {
               File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute
                  | UnixFileMode.GroupRead | UnixFileMode.GroupWrite | UnixFileMode.GroupExecute
                  | UnixFileMode.OtherRead | UnixFileMode.OtherWrite | UnixFileMode.OtherExecute);
            }
            return true;
         }
         catch (Exception exception)
         {
            logger.Error(exception, "[DeviceExtensions]: {Message}.\n  Папка: {Path}", exception.Message, path);
            return false;
         }
      }

      /// <summary>
      /// Получить значение свойства WMI строкой
      /// </summary>
      public static string TryGetValue(this DeviceObject device, string propertyName, ILogger logger)
      {
         try
         {
            // The ?. yields null when the property holds null. A name the indexer rejects, or a
            // null device, ends in the catch and also yields null, so callers cannot tell these
            // cases apart.
            return device.ManagementObject[propertyName]?.ToString();
         }
         catch (Exception exception)
         {
            logger.Error(exception, "[DeviceExtensions]: {Message}.\n  Свойство: {Property}", exception.Message, propertyName);
            return null;
         }
      }
   }
}
