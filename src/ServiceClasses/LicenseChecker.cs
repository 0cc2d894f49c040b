/*
 * Loads an activation key from a file in the user's application data folder and accepts it only
 * when it ends with a fingerprint of this machine. The fingerprint joins MD5 hex digests of the
 * documents folder path, the OS version string and the processor count with a system serial read
 * through WMI. After that suffix and a 32-character field before it are cut off, the rest is split
 * at ':' into a base64 key, decoded into licenseData, and licenseHash. ValidateKey separately
 * checks a 192-character key by comparing two characters whose positions come from hex digits
 * inside it.
 */
using System;
using System.Management;
using System.Text;
using System.Security.Cryptography;
using System.IO;


namespace Player.ServiceClasses
{
    public class LicenseChecker
    {
        /// <summary>
        /// Holds the part after ':' in an accepted key file; stays "" otherwise.
        /// </summary>
        public string licenseHash= "";

        //licenseData - ключ. Если активации нет, в этой переменной будет пусто.
        public string licenseData= "";

        public LicenseChecker()
        {
            licenseData = "";
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The file name is stored encrypted and appended to the folder path by plain
            // concatenation.
            if (File.Exists(appdata + UtilityHelpers.DecryptString("I47lSoPMcQd5SbojQj/wwbh9vrgBySMu")))
                {
                    StreamReader sr = new StreamReader(appdata + UtilityHelpers.DecryptString("I47lSoPMcQd5SbojQj/wwbh9vrgBySMu"));
                    string keyInBase64BeforeFixing = sr.ReadToEnd();
                    sr.Close();

                    //Декодируем из base64

                    keyInBase64BeforeFixing = UtilityHelpers.DecodeBase64(keyInBase64BeforeFixing,System.Text.Encoding.Unicode);

                    // Content of 128 characters or fewer is ignored, leaving licenseData "".
                    if (128 < keyInBase64BeforeFixing.Length) //Если "разумная" длина ключа
                    {
                        // Each MD5 part is 32 hex characters, so the first three parts make 96
                        // characters, followed by the serial.
                        string machineCode1 = (ComputeMd5Hex(Environment.GetFolderPath(Environment.SpecialFolder.Personal)));
                        string machineCode2 = (ComputeMd5Hex(Environment.OSVersion.VersionString));
                        string machineCode3 = (ComputeMd5Hex(Environment.ProcessorCount.ToString()));
                        string machineCode4 = GetSystemSerial();
                        string deviderString = (machineCode1 + machineCode2 + machineCode3) + machineCode4;
                        // The key is accepted only if its tail equals this machine's fingerprint;
                        // a file from another machine leaves licenseData "".
                        if (keyInBase64BeforeFixing.Substring(keyInBase64BeforeFixing.Length - deviderString.Length, deviderString.Length) == deviderString)
                        {   
                            keyInBase64BeforeFixing = keyInBase64BeforeFixing.Substring(0, keyInBase64BeforeFixing.Length - deviderString.Length);
                            string md5 = keyInBase64BeforeFixing.Substring(keyInBase64BeforeFixing.Length - 32, 32);
                            keyInBase64BeforeFixing = keyInBase64BeforeFixing.Substring(0, keyInBase64BeforeFixing.Length - 32);
                           
                            //Получаем ключ

                                string[] keyParts = keyInBase64BeforeFixing.Split(':'); ;
                                // The first part is again base64 of UTF-16 text.
                                string decodedBase64 = UtilityHelpers.DecodeBase64(keyParts[0],System.Text.Encoding.Unicode);
                                licenseData = decodedBase64;

                                // When the remainder has no ':', keyParts has one element and this
                                // index throws.
                                licenseHash = keyParts[1];

                            }


                        }
                    }
                }

        /// <summary>
        /// Lowercase 'a' to 'f' give 10 to 15 and digits give their value; anything else, uppercase
        /// included, gives 0 because TryParse leaves n at 0. Example: 'B' gives 0.
        /// </summary>
        public int HexDigitValue(char c)
        {
            if (c == 'a') return 10;
            else if (c == 'b') return 11;
            else if (c == 'c') return 12;
            else if (c == 'd') return 13;
            else if (c == 'e') return 14;
            else if (c == 'f') return 15;
            else
            {
                int n = 0;
                Int32.TryParse(c.ToString(), out n);
                return n;
            }
        }

        public int ValidateKey(string s)
        {
            // Null input throws here; any length other than 192 returns 159.
            if (s.Length != 192)
                return 159;

            // The last 32 characters are dropped, leaving 160.
            s = s.Substring(0, s.Length - 32);

            char f = s[128];
            char g = s[127];
            // indexi ranges from 90 (digit 0) down to 15 (digit f), and indexg adds 0 to 60, so
            // both stay within 160. Example: f = '2', g = '3' give indexi 80 and indexg 92.
            int indexi = 90 - HexDigitValue(f) * 5;
            int indexg = indexi + HexDigitValue(g) * 4;
            char charechek1 = s[indexi];
            char charechek2 = s[indexg];


            // Returns 313 (160 * 2 - 7) when the characters differ and 160 when they match.
            if (charechek1 != charechek2 ) return (s.Length * 2 - 7);
            
            return s.Length;
        }

        //----------------------
        //MD5
        public string ComputeMd5Hex(string what)
        {
            MD5 md5 = MD5.Create();

            // Encoding.Default is the system code page on .NET Framework, so the same text can
            // hash differently on machines with another code page.
            byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(what));

            StringBuilder sb = new StringBuilder();

            // Gives 32 lowercase hex characters, which fits HexDigitValue's lowercase-only
            // letters.
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }

        public static string GetHardwareInfo()
        {
            string hash;

            hash = "";
            
            // Each line adds an encrypted label and the values of one WMI property.
            hash += UtilityHelpers.DecryptString("3KZSFeWtX2M=") + GetHardwareInfo(UtilityHelpers.DecryptString("BQ7NIdM8QfqBc282ri+zLg=="), UtilityHelpers.DecryptString("E3+JZt/5KNM="));
            hash += UtilityHelpers.DecryptString("3BI0S40atEs=") + GetHardwareInfo(UtilityHelpers.DecryptString("w1bayfxzfewqf9rPzaSlJw=="), UtilityHelpers.DecryptString("tBvcqkmAF+ZE99ftggVPZQ=="));
            hash += UtilityHelpers.DecryptString("XpUzJO9u96Q=") + GetHardwareInfo(UtilityHelpers.DecryptString("bDJC2NsR/UXfUrVTp6Oc1s6lvmCfdAtu"), UtilityHelpers.DecryptString("MQKNZbwJCrQwmrgsOXsq8g=="));

            return hash;

        }

        static private String GetHardwareInfo(String strClass, String strData)
        {
            string result = "";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(UtilityHelpers.DecryptString("DuD45pEhJBshu535eN6r4g==") + strClass);

            // Each object's value is appended with ';'; an object whose property is missing or
            // null is skipped by the empty catch.
            foreach (ManagementObject share in searcher.Get())
            {
                try
                {
                    result = result + share[strData].ToString() + ";";
                }
                catch { }
            }

            return result;
        }

        static public string GetSystemSerial()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(UtilityHelpers.DecryptString("DuD45pEhJBv8iY1Vli+tfvZZLxx1LzpEPA8oZfMPlXo="));

            // Returns the first object's property value; with no objects, or when every read
            // fails, a fixed fallback string is returned, so the fingerprint can still be built.
            foreach (ManagementObject share in searcher.Get())
            {
                try
                {
                    return share[UtilityHelpers.DecryptString("E3+JZt/5KNM=")].ToString();
                }
                catch { }
            }
            return UtilityHelpers.DecryptString("ejrbEmR66X8=");

        }
        
        public bool IsLicenseEmpty
        {
            get {
                // A key of only whitespace counts as empty.
                return "" == licenseData.Trim();
            }
        }
    }
}
