using System;
using System.IO;
using System.IO.Compression;

namespace dalralin
{
   class EvtetoDecompressUtil
   {
      public static void Decompress(string srcFile, string destFile) {
         if( ! File.Exists(srcFile)) { 
            Console.WriteLine("Did not find file: " + srcFile);
            return;
         }
         
         int cnt;
         FileStream astreamZIP = File.OpenRead(srcFile);
         FileStream astreamUNZIPPED = File.Create(destFile);
         GZipStream UnzippingStr = new GZipStream(astreamZIP, CompressionMode.Decompress);

         byte[] buffer = new byte [262144];
         while( (cnt = UnzippingStr.Read(buffer, 0, buffer.Length)) != 0) {
            astreamUNZIPPED.Write(buffer, 0, cnt);
         }

         UnzippingStr.Close();
         astreamZIP.Close();
         astreamUNZIPPED.Close();
      }
   }
}
