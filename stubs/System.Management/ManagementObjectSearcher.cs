// Stand-in for WMI (System.Management) off Windows: answers from the text files in the folder that WMI_REPOSITORY names.
using System.Text.RegularExpressions;

namespace System.Management
{
   public class ManagementObjectSearcher : IDisposable
   {
      private readonly string _query;

      public ManagementObjectSearcher(string query)
      {
         _query = query;
      }

      /// <summary>
      /// Understands only the form the library writes: SELECT * FROM &lt;class&gt;.
      /// </summary>
      public ManagementObjectCollection Get()
      {
         var match = Regex.Match(_query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
         if (!match.Success) throw new ManagementException("Invalid query");
         return new ManagementObjectCollection(match.Groups[1].Value);
      }

      public void Dispose()
      {
      }
   }
}
