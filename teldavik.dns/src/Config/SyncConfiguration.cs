/*
 * Downloads a JSON configuration to a temporary file, parses it and prints it to the console.
 * Download or parse errors propagate to the caller.
 */
using System;
using System.IO;
using System.Net;

namespace teldavik.dns.Config
{
    public class SyncConfiguration
    {



        public SyncConfiguration()
        {

        }

        public Boolean testForNewConfiguration()
        {
            String baseurl = "http://localhost/teldavik-dns/dnsconfig.current.json";
            // a new file of this user's own, which no other user can have made or linked before
            String targetfilename = Path.GetTempFileName();

            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(baseurl, targetfilename);
                }

                Console.WriteLine(System.Json.JsonValue.Parse(File.ReadAllText(targetfilename)).ToString());
            }
            finally
            {
                File.Delete(targetfilename);
            }

            return false;
        }
    }
}
