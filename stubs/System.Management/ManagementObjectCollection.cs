// Stand-in for WMI (System.Management) off Windows: answers from the text files in the folder that WMI_REPOSITORY names.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
   public class ManagementObjectCollection : IEnumerable, IDisposable
   {
      private readonly List<ManagementObject> _instances = new List<ManagementObject>();

      /// <summary>
      /// Reads the class's file: instances are separated by a blank line, each line is Property=Value.
      /// </summary>
      internal ManagementObjectCollection(string className)
      {
         var folder = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
         var file = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, className);
         if (file == null || !File.Exists(file)) throw new ManagementException("Invalid class");

         ManagementObject instance = null;
         foreach (var line in File.ReadLines(file))
         {
            if (line.Trim().Length == 0)
            {
               instance = null;
               continue;
            }
            if (instance == null) _instances.Add(instance = new ManagementObject());
            instance.Add(line);
         }
      }

      public int Count => _instances.Count;

      public IEnumerator GetEnumerator() => _instances.GetEnumerator();

      public void Dispose()
      {
      }
   }
}
