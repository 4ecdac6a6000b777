/*
 * Holds the registry paths and command words shared with the entry point, plus helpers that read
 * the local machine registry. PrintRegKey walks a key tree depth-first, printing each key's last
 * name segment indented by depth and then its values. GetKeyValue turns a missing key or value
 * into an empty string, so callers test for "" instead of null.
 */
using System;
using Microsoft.Win32;

namespace dalralin
{
   class EvtetoRegUtil
   {

      public static string EVTETO_ROOTKEY_PATH     = @"Software\EvteTo, Inc.";
      public static string EVTETO_ROOTKEY_SRM_PATH = @"Software\EvteTo, Inc.\VMware Site Recovery Manager";
      public static string EVTETO_ROOTKEY_VC_PATH  = @"Software\EvteTo, Inc.\VMware VirtualCenter";

      /* Various string constants that define various actions */
      public static string STR_CMD_PRINT_REGISTRY_ALL  = @"print-registry";
      public static string STR_CMD_PRINT_VC_INSTPATH   = @"print-vc-installpath";
      public static string STR_CMD_PRINT_SRM_INSTPATH  = @"print-srm-installpath";
      public static string STR_CMD_PRINT_SRM_LOGSPATH  = @"print-srm-logspath";
      public static string STR_CMD_PRINT_HOST_NET_DETAILS  = @"print-host-netdetails";

      public static string STR_CMD_WATCH_DIR           = @"watch-dir";
      public static string STR_CMD_DECOMPRESS_FILE     = @"decompress";

      public static string STR_INSTALL_PATH = @"InstallPath";


      /*
      ** Function that recursively prints all the name/values pair
      ** for registry keys
      */
      public static void PrintRegKey(RegistryKey regKey, int level) 

      {
         int cnt;
         char[] splitArray = {'\\'};

         if( regKey == null) {
            return;
         }

         // Indent is level+2 spaces: a root at level 0 gets 2, its children 3.
         for( cnt = 0; cnt < level+2; cnt++) {
            Console.Write(' ');
         }
         // Name is the full path, such as HKEY_LOCAL_MACHINE\Software\X; only the segment after
         // the last backslash is printed.
         string [] keyComponents = regKey.Name.Split(splitArray);
         Console.WriteLine("|-Key:"+keyComponents[keyComponents.Length-1]);
         level++;

         foreach( string subKeyName in regKey.GetSubKeyNames())
            PrintRegKey(regKey.OpenSubKey(subKeyName), level);

         // Values come after all subkeys, and level was already incremented, so they line up with
         // this key's children.
         foreach( string valueName in regKey.GetValueNames()) {
            for( cnt = 0; cnt < level+2; cnt++) {
               Console.Write(' ');
            }
            Console.WriteLine(" * "+valueName+ "(Type:" +
                              regKey.GetValueKind(valueName) + " Value: " +
                              regKey.GetValue(valueName) + ")");
         }
      }

      /* Get value of a given registry key and value name */
      public static string GetKeyValue(RegistryKey regKey, string valueName)
      {
         string kval;
         
         // A non-string value such as a DWORD makes the cast throw instead of returning "".
         if ( regKey == null || ( kval = (string) regKey.GetValue(valueName)) == null) {
            return "";
         }
         return kval;
      }

      
      public static void PrintKeyValue(RegistryKey regKey, string valueName)
      {
         Console.WriteLine(GetKeyValue(regKey, valueName));
      }
      
      public static int PrintVMWRegValues()
      {
         try { 
            // A missing root key gives null, so PrintRegKey prints nothing, but the done message
            // still prints and 0 is returned.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(EVTETO_ROOTKEY_PATH);
            PrintRegKey(regKey, 0);
            Console.WriteLine("Done reading windows registry...");
         }
         catch(Exception e) {
            System.Console.WriteLine("Error reading registry: " + e.ToString());
            return 1;
         }         
         return 0;
      }
   }
}
