/*
 * Expands a gzip file into a destination file by copying decompressed bytes through a buffer; a
 * missing source only prints a message, so the destination is then not created.
 */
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
         FileStream zippedStream = File.OpenRead(srcFile);
         FileStream unzippedStream = File.Create(destFile);
         GZipStream unzipStream = new GZipStream(zippedStream, CompressionMode.Decompress);

         byte[] buffer = new byte [262144];
         // Only cnt bytes are written, since a read may fill just part of the buffer.
         while( (cnt = unzipStream.Read(buffer, 0, buffer.Length)) != 0) {
            unzippedStream.Write(buffer, 0, cnt);
         }

         unzipStream.Close();
         zippedStream.Close();
         unzippedStream.Close();
      }
   }
}
