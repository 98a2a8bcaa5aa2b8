// Stand-in for WMI (System.Management) off Windows: answers from the text files in the folder that WMI_REPOSITORY names.
using System.Collections.Generic;

namespace System.Management
{
   public class ManagementObject : IDisposable
   {
      private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

      internal void Add(string line)
      {
         var index = line.IndexOf('=');
         _properties[line.Substring(0, index)] = line.Substring(index + 1);
      }

      public object this[string propertyName] =>
         _properties.TryGetValue(propertyName, out var value) ? value : throw new ManagementException("Not found");

      public void Dispose()
      {
      }
   }
}
