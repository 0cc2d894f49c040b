/*
 * Static helpers for a WPF desktop program. They pack dates into decimal numbers and convert
 * between RTF, XAML, HTML and plain text using RichTextBox and FlowDocument. They also pack
 * strings with GZip and Base64, write and read length-prefixed UTF-8 strings in file streams, and
 * read and write values under one fixed current-user registry key. Many string constants are
 * stored as Base64 TripleDES ciphertext and go through DecryptString at the moment they are used,
 * so the escaping, network, folder, registry and HTML helpers all depend on it. Several helpers
 * catch every exception and return an empty string, zero or false, so callers must test for those
 * values.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Net;

using System.Windows.Media.Imaging;
using Newtonsoft.Json;

using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Documents;
using System.Globalization;

using System.IO.Compression;
using Player.DataClasses;

using Player.ServiceClasses.XAML2HTML;

namespace Player.ServiceClasses
{
    /// <summary>
    /// Every member is static. The two private static fields at the bottom are set when the class
    /// is first used, and that setup already calls DecryptString once.
    /// </summary>
    public class UtilityHelpers
    {
/// <summary>
/// чтобы из любого файла был доступ к app и его возможностям
/// </summary>
        public static App CurrentApp
        {
            // Casts the running Application to App; the cast throws if the running application
            // object is of a different type.
            get { return (App)App.Current; }
        }

        private static string _L(string _l)
        {
            // Returns its argument unchanged.
            return _l;
        }

        #region TripleDES
        /// <summary>
        /// Expects Base64 text. Invalid Base64 throws FormatException, and ciphertext whose padding
        /// does not check out throws CryptographicException. Each call derives the key again from
        /// the fixed key text.
        /// </summary>
        public static string DecryptString(string strin)
        {
            byte[] keyBytes;
            byte[] encryptedBytes = Convert.FromBase64String(strin);
            string key = "YOUR_STRING_DECRYPTION_KEY";
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // MD5 of the UTF-8 key text gives 16 bytes, which TripleDES accepts as a two-part key.
            keyBytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
            md5.Clear();
            var tripleDes = new TripleDESCryptoServiceProvider();
            tripleDes.Key = keyBytes;
            // ECB with PKCS7 padding has no IV, so the same plaintext always decrypts from the
            // same ciphertext; the strings in this class depend on that.
            tripleDes.Mode = CipherMode.ECB;
            tripleDes.Padding = PaddingMode.PKCS7;
            var decryptor = tripleDes.CreateDecryptor();
            // The whole input is decrypted in one call, and the result is read back as UTF-8.
            byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
            tripleDes.Clear();
            return System.Text.Encoding.UTF8.GetString(decryptedBytes);
        }
        #endregion
/// <summary>
///  заменить слово по всему тексту
/// </summary>
/// <param name="text"></param>
/// <returns></returns>
        public static string EscapeSpecialCharacters(string text)
        {
            // Null input gives an empty string rather than an exception.
            if(null==text)
                return "";

            string result=text;
            #region tags
            // Each Replace runs on the output of the one before it, so text inserted by an earlier
            // pair can be matched by a later one; changing the order changes the result.
            result = result.Replace(DecryptString("NXHLmYfxtL4=") , DecryptString("mzku07AhuiUwmrgsOXsq8g=="));
            result = result.Replace(DecryptString("wM7ARgsCZrg="), DecryptString("szUy3HyEQo8YaYnbX3ZcFA=="));
            result = result.Replace(DecryptString("J1KtX8Oo1Y4="), DecryptString("2IQYrPDmfEk="));
            result = result.Replace(DecryptString("N+wy4tvlYYo="), DecryptString("D6A/kpJdrKc="));
            result = result.Replace(DecryptString("4851R2cbS0o=") , DecryptString("R+vcU6V5dWg="));
            result = result.Replace(DecryptString("m9/eEBzYY7o="), DecryptString("i6Ys/4uj/5M="));
            result = result.Replace(DecryptString("BG0o0qbcv1g="), DecryptString("4ap7djFkxd8="));
            
            result = result.Replace(DecryptString("TXLEQARRAew="), DecryptString("UMy0Y7/e+2s="));
            result = result.Replace(DecryptString("N+wy4tvlYYo="), DecryptString("D6A/kpJdrKc="));
            result = result.Replace(DecryptString("BG0o0qbcv1g="), DecryptString("4ap7djFkxd8="));
            result = result.Replace(DecryptString("P6Lg/uFDLs4="), DecryptString("GsdzkZ2GZhwwmrgsOXsq8g=="));
            result = result.Replace(DecryptString("Anov0kobrns="), DecryptString("/wkJ0JTrYVQYaYnbX3ZcFA=="));
            result = result.Replace(DecryptString("M9p/UUeBFqA="), DecryptString("KW3XUKG4Vl8="));
            result = result.Replace(DecryptString("ZVX/A0INcwo="), DecryptString("Dyy2GLimNIIwmrgsOXsq8g=="));
            // This is the only pattern given as a literal: every closing parenthesis becomes the
            // decrypted replacement text.
            result = result.Replace(")", DecryptString("ABIPbZHor4UwmrgsOXsq8g=="));
            result = result.Replace(DecryptString("e10/uJ1GlJQ="), DecryptString("SAdLIrqaM78wmrgsOXsq8g=="));
            #endregion
            return result;
        }
/// <summary>
/// заменить слово по всему тексту
/// </summary>
/// <param name="text"></param>
/// <returns></returns>
        public static string UnescapeSpecialCharacters(string text)
        {
            // Null input gives an empty string.
            if(null==text)
                return "";

            string result=text;
            #region tags
            // Uses the same pairs as EscapeSpecialCharacters with pattern and replacement swapped,
            // in a different order; each step again works on the output of the one before.
            result = result.Replace(DecryptString("R+vcU6V5dWg=") , DecryptString("4851R2cbS0o="));
            result = result.Replace(DecryptString("i6Ys/4uj/5M="), DecryptString("m9/eEBzYY7o="));
            result = result.Replace(DecryptString("mzku07AhuiUwmrgsOXsq8g=="), DecryptString("NXHLmYfxtL4="));
            result = result.Replace(DecryptString("szUy3HyEQo8YaYnbX3ZcFA=="), DecryptString("wM7ARgsCZrg="));
            result = result.Replace(DecryptString("2IQYrPDmfEk="), DecryptString("J1KtX8Oo1Y4="));
            result = result.Replace(DecryptString("D6A/kpJdrKc="), DecryptString("N+wy4tvlYYo="));
            result = result.Replace(DecryptString("4ap7djFkxd8="), DecryptString("BG0o0qbcv1g="));

            result = result.Replace(DecryptString("UMy0Y7/e+2s="), DecryptString("TXLEQARRAew="));
            result = result.Replace(DecryptString("D6A/kpJdrKc="), DecryptString("N+wy4tvlYYo="));
            result = result.Replace(DecryptString("4ap7djFkxd8="), DecryptString("BG0o0qbcv1g="));
            result = result.Replace(DecryptString("GsdzkZ2GZhwwmrgsOXsq8g=="), DecryptString("P6Lg/uFDLs4="));
            result = result.Replace(DecryptString("/wkJ0JTrYVQYaYnbX3ZcFA=="), DecryptString("Anov0kobrns="));
            result = result.Replace(DecryptString("KW3XUKG4Vl8="), DecryptString("M9p/UUeBFqA="));
            result = result.Replace(DecryptString("Dyy2GLimNIIwmrgsOXsq8g=="), DecryptString("ZVX/A0INcwo="));
            // Puts back the literal closing parenthesis that EscapeSpecialCharacters replaced.
            result = result.Replace(DecryptString("ABIPbZHor4UwmrgsOXsq8g=="), ")");
            result = result.Replace(DecryptString("SAdLIrqaM78wmrgsOXsq8g=="), DecryptString("e10/uJ1GlJQ="));
            #endregion
            return result;
        }
/// <summary>
/// точка на окружности
/// </summary>
/// <param name="angle"></param>
/// <param name="length"></param>
/// <returns></returns>
        public static System.Windows.Point PolarToPoint(double angle, double length)
        {
            //точка на окружности
            double radians = 0.017453292519943295 * (angle - 90);
            // The angle is in degrees and is moved back by 90 before the pi/180 factor, so 0
            // points to (0, -length), which is up in WPF's y-down coordinates. Angle 90 gives
            // (length, 0), so angles grow clockwise on screen.
            double x = length * Math.Cos(radians);
            double y = length * Math.Sin(radians);
            return new Point(x, y);
        }

        public static int DateToInt(DateTime date)
        {
            // Packs the date as decimal digits YYYYMMDD; IntToDate reverses it.
            return date.Year * 10000 + date.Month * 100 + date.Day;
        }

/// <summary>
/// преобразует  DateTime в long
/// </summary>
/// <param name="date"></param>
/// <returns></returns>
        public static long DateToLongTimestamp(DateTime date)
        {
            // The first constant is a long literal, so the sum is computed in 64 bits and yields
            // the digits YYYYMMDDhhmmss. Each smaller term fits in an int on its own.
            return date.Year * 10000000000 
                                    + date.Month * 100000000 
                                    + date.Day * 1000000
                                    + date.Hour * 10000
                                    + date.Minute * 100
                                    + date.Second;
        }
/// <summary>
/// преобразует текст в кодировке по-умоланию в UTF8
/// </summary>
/// <param name="content"></param>
/// <returns></returns>
        public static  string convertTextFromDefaultCodepageToUtf8(string content)
        {
            // Takes the bytes of the text in the system default code page and decodes those bytes
            // as UTF-8. Byte sequences that are not valid UTF-8 come out as U+FFFD.
            var sourceEncoding = Encoding.Default;
            var bytes = sourceEncoding.GetBytes(content);

            var destinationEncoding = Encoding.UTF8;
            return destinationEncoding.GetString(bytes);
        }

/// <summary>
/// преобразует int в DateTime
/// </summary>
/// <param name="value"></param>
/// <returns></returns>
        public static DateTime IntToDate(int value)
        {
            // The value must print as exactly eight digits, year first. Fewer digits make
            // Substring throw, and an out-of-range month or day makes the DateTime constructor
            // throw.
            string text = value.ToString();
            return new DateTime(Int32.Parse(text.Substring(0, 4)), Int32.Parse(text.Substring(4, 2)), Int32.Parse(text.Substring(6, 2)));
        }
/// <summary>
/// возвращает текстовое представление DateTime
/// </summary>
/// <param name="date"></param>
/// <returns></returns>
        public static string DateToUsString(DateTime date)
        {
            // Month and day are not zero-padded and there is no culture formatting, so
            // single-digit parts stay one character long.
            return date.Month.ToString() + "/" + date.Day.ToString() + "/" + date.Year.ToString();
        }

/// <summary>
/// получает значения ключей из реестра к которому здесь дан доступ на чтение
/// </summary>
/// <typeparam name="T"></typeparam>
/// <param name="hive">раздел реестра</param>
/// <param name="keyPath">путь к ключу</param>
/// <param name="valueName">имя значения</param>
/// <param name="kind">ожидаемый тип значения</param>
/// <param name="value">прочитанное значение</param>
/// <returns></returns>
        public static bool TryReadRegistryValue<T>(RegistryHive hive, string keyPath, string valueName, RegistryValueKind kind, out T value)
        {
            // Every path that does not return true leaves the out value as default(T): null for
            // string, 0 for numbers.
            value = default(T);//не получится вернуть null вернёт default(System.String), default(System.Int32) и т.п.
            // An empty machine name opens the hive on the local machine.
            using (RegistryKey key_r = RegistryKey.OpenRemoteBaseKey(hive, string.Empty))
            {
                if (null != key_r)
                {
                    using (RegistryKey subkey_r = key_r.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        if (null != subkey_r)
                        {
                            object result_o = subkey_r.GetValue(valueName, null);
                            if (null != result_o)
                            {
                                RegistryValueKind actualKind = subkey_r.GetValueKind(valueName);
                                // Succeeds only if the value exists and its stored kind equals the
                                // requested kind; otherwise the method returns false.
                                if (kind == actualKind)
                                {
                                    // Convert.ChangeType with the invariant culture converts the
                                    // boxed registry value to T; a DWord read as double becomes a
                                    // whole number.
                                    value = (T)Convert.ChangeType(result_o, typeof(T), CultureInfo.InvariantCulture);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        #region Internet
/// <summary>
/// для обмена с сервером
/// </summary>
/// <param name="jsonData"></param>
/// <param name="error"></param>
/// <returns></returns>
        public static string SendPostRequest(string jsonData, ref string error)
        {
            // The body is encoded as ASCII, so any non-ASCII character in jsonData is sent as '?'.
            System.Text.ASCIIEncoding encoding = new ASCIIEncoding();
            string postData = DecryptString("P8xyOcxhb1g=") + jsonData;
            byte[] data = encoding.GetBytes(postData);

            // The address, method, content type and reply encoding are all stored encrypted.
            // Creating the request happens outside the try, so a failure there reaches the caller.
            HttpWebRequest httpPost = WebRequest.Create(DecryptString("WJ3ozwwLeMGdHrWY8Sdb/Wm/mOZ6oGFzj2JDLQ+qmlU=")) as HttpWebRequest;
            httpPost.Method = DecryptString("mhhZlLVdcbk=");
            httpPost.ContentType = DecryptString("fSknCWFsGkhf90+MzDQtzLqsp8wtXFE/Nnv7sMZD59kjIoDTOr+2vQ==");
            httpPost.ContentLength = data.Length;
            string responseFromServer = "";
            try
            {
                Stream stream = httpPost.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();

                // Sending and receiving both happen inside the try. On success the whole reply
                // body is returned as a string.
                HttpWebResponse response = (HttpWebResponse)httpPost.GetResponse();
                Stream dataStream = response.GetResponseStream();
                Encoding enc = Encoding.GetEncoding(DecryptString("QssdAX7TXCI="));
                StreamReader reader = new StreamReader(dataStream, enc);
                responseFromServer = reader.ReadToEnd();
                reader.Close();

                dataStream.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                // On any failure the message goes into error and the method returns an empty
                // string; error is left untouched on success.
                error = ex.Message;
            }
            return responseFromServer;
        }
#endregion
/// <summary>
/// отправляет данные на сервер и завершает приложение
/// </summary>
/// <param name="profile"></param>
        public static void ReportErrorAndExit(SystemProfile profile)
        {
            string json;

            // The profile is serialized to JSON and Base64-encoded from its UTF-8 bytes before it
            // is placed between the two encrypted parts.
            json = EncodeBase64(JsonConvert.SerializeObject(profile),Encoding.UTF8);
            try
            {
                string uri = DecryptString("yN5U63zB8lxt4gUbZ7DWv+vsFJmgfv90gvYjFiJzkk2auNbh1x9cBj0sjX1AXqUpMJq4LDl7KvI=") + json + DecryptString("rddXuo/xuSPDm/cEblXR449137ARrGTA");
                string tempString_l="";
                // The assembled string is passed as the body argument of SendPostRequest, which
                // adds its own prefix. The returned reply and error text are not used.
                SendPostRequest(uri,ref tempString_l);
            }
            catch (Exception) { }
                // Runs whether or not sending succeeded, because exceptions from the send are
                // swallowed above.
                Application.Current.Shutdown();
        }
/// <summary>
/// получение пути к документам пользователя
/// </summary>
        public static string DocumentsFolder
        {
            get
            {
                // SpecialFolder.Personal is the user's Documents folder.
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        public static string GetOrCreateDataFolder()
        {
            // The encrypted suffix is joined by plain string concatenation, not Path.Combine.
            string fileName = DocumentsFolder + DecryptString("68P6yex+rmNzrUj25RVzXg==");
            if (Directory.Exists(fileName)) return fileName;
            else
            {
                try
                {
                    Directory.CreateDirectory(fileName);
                    return fileName;
                }
                catch(Exception){}
                // An empty string means the folder did not exist and could not be created; callers
                // must check for it.
                return "";
            }
        }
        public static string TempAppFolder
        {
            get
            {
                // If TEMP is not set, GetEnvironmentVariable returns null and the result is just
                // the decrypted suffix.
                return Environment.GetEnvironmentVariable("TEMP") + DecryptString("8c5RKa4sltRwt4OIOxH6RA==");
            }
        }
/// <summary>
/// получение пути до временного хранилища системы
/// </summary>
/// <returns></returns>
        public static string getTempDirectory()
        {
            string fileName = TempAppFolder;
            // Same check-or-create pattern as GetOrCreateDataFolder, returning an empty string
            // when creation fails.
            if (Directory.Exists(fileName)) return fileName;
            else
            {
                try
                {
                    Directory.CreateDirectory(fileName);
                    return fileName;
                }
                catch(Exception){}
                return "";
            }
        }
/// <summary>
/// преобразование string в int с автозаменой в случае ошибки на 0
/// </summary>
/// <param name="text"></param>
/// <returns></returns>
        public static int ParseIntOrZero( string text )
        {
            int li=0;
            // TryParse sets the value to 0 on failure: "12" gives 12, while "abc", "" or
            // "3000000000" (too big for int) give 0.
            Int32.TryParse(text,out li);
            return li;
        }

        public static string ConvertRichTextFormat(string from, string to, string text)
        {
            if (""==text)
                return "";

            MemoryStream memoryStream = new MemoryStream();
            try
            {
                // Uses the single static FlowDocument shared by every call, so calls must not
                // overlap and must run on the thread that owns that document.
                conversionDocument.Blocks.Clear();
                TextRange tr = new TextRange(conversionDocument.ContentStart, conversionDocument.ContentEnd);

                MemoryStream inputMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(text));
                // The input is taken as UTF-8 bytes and loaded in the source format. For null
                // text, GetBytes throws here, and the catch below swallows it.
                tr.Load(inputMemoryStream, from);

                tr.Save(memoryStream, to);
            }
            catch(Exception){}

            // If loading or saving failed, memoryStream holds whatever was written before the
            // failure, often nothing, so the result is usually an empty string.
            return Encoding.UTF8.GetString(memoryStream.ToArray()).Trim();
        }
/// <summary>
/// выводит текст в RichTextBox
/// </summary>
/// <param name="box"></param>
/// <param name="text"></param>
/// <param name="dataFormat"></param>
        public static void SetRichTextContent(RichTextBox box, string text, string dataFormat = null)
        {
            // The box is cleared before anything else, so empty input or a failed load leaves it
            // empty.
            box.Document.Blocks.Clear();
            if (""==text)
                return;

            try
            {
                // RTF is the default format when none is given.
                dataFormat = (dataFormat == null) ? DataFormats.Rtf : dataFormat;
                MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(text));
                // Loading into the Selection replaces the selected, now empty, content with the
                // parsed text. Load errors are swallowed.
                box.Selection.Load(memoryStream, dataFormat);
            }
            catch (Exception){}
        }
/// <summary>
/// путь к каталогу запускаемой сборки
/// </summary>
        public static string ExecutableDirectory
        {
            get
            {
                // CodeBase is a file URI. UriBuilder exposes its path, and UnescapeDataString
                // turns escapes such as %20 back into real characters before the directory part is
                // taken.
                String codeBase = Assembly.GetEntryAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
/// <summary>
/// возвращает содержимое RichTextBox
/// </summary>
/// <param name="box"></param>
/// <param name="dataFormat"></param>
/// <returns></returns>
        public static string GetRichTextContent(RichTextBox box, string dataFormat = null)
        {
            // RTF is the default format, as in SetRichTextContent.
            dataFormat = (dataFormat == null) ? DataFormats.Rtf : dataFormat;
            TextRange range = new TextRange(box.Document.ContentStart, box.Document.ContentEnd);

            // Plain text comes straight from the range without serializing.
            if (DataFormats.Text == dataFormat) return range.Text;
            MemoryStream memoryStream = new MemoryStream();
            range.Save(memoryStream, dataFormat);
            // Other formats are saved to memory and the bytes are read back as UTF-8.
            return Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        public static string CompressToBase64(string text)
        {
            // Encoding.Unicode is UTF-16, so each character becomes two bytes;
            // DecompressFromBase64 decodes with the same encoding.
            byte[] buffer = Encoding.Unicode.GetBytes(text);

            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so the MemoryStream can still be read after disposing the
            // GZipStream, which writes the final compressed block.
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            // Rewinds so the whole compressed output can be copied out.
            ms.Position = 0;

            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            byte[] gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            // The first 4 bytes hold the uncompressed byte count in the machine's byte order,
            // followed by the gzip data. For "ab" the count is 4.
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }
/// <summary>
/// 
/// </summary>
/// <param name="compressedText">сжаты при помощи CompressToBase64</param>
/// <returns></returns>
        public static string DecompressFromBase64(string compressedText)
        {
            // Input shorter than 4 bytes makes ToInt32 throw. Input not made by CompressToBase64
            // fails in FromBase64String, ToInt32 or the gzip reader.
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (MemoryStream ms = new MemoryStream())
            {
                // Reads the uncompressed size from the 4-byte prefix, then copies only the gzip
                // data after it into the stream.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                byte[] buffer = new byte[msgLength];

                ms.Position = 0;
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    int offset = 0;
                    int bytesRead;
                    // Read may return fewer bytes than asked, so the loop continues until the
                    // buffer is full or the stream runs out.
                    while (offset < buffer.Length && (bytesRead = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += bytesRead;
                }

                // If the stream ended early, the unfilled tail of the buffer stays zero and
                // decodes as '\0' characters.
                return Encoding.Unicode.GetString(buffer, 0, buffer.Length);
            }
        }
/// <summary>
/// преобразует BitmapImage в string
/// </summary>
/// <param name="bi"></param>
/// <returns></returns>
        public static string BitmapImageToBase64(BitmapImage bi)
        {
            byte[] data = null;
            MemoryStream memS = new MemoryStream();

            // The image is always re-encoded as a single-frame PNG, whatever format it was loaded
            // from.
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bi));
            encoder.Save(memS);

            data = memS.ToArray();

            return Convert.ToBase64String(data);
        }
/// <summary>
///  преобразует строку в BitmapImage
/// </summary>
/// <param name="base64string"></param>
/// <returns></returns>
        public static BitmapImage Base64ToBitmapImage(string base64string)
        {
            byte[] data = Convert.FromBase64String(base64string);
            // The stream is not disposed; the bitmap keeps it as its StreamSource.
            var stream = new MemoryStream();
            stream.Write(data, 0, data.Length);
            stream.Position = 0;

            var bitmap = new BitmapImage();

            bitmap.BeginInit();
            bitmap.StreamSource = stream;
            // EndInit finishes setup from the stream; malformed image data throws here or when the
            // image is decoded.
            bitmap.EndInit();
            return bitmap;
        }
/// <summary>
/// кодирование в Base64
/// </summary>
/// <param name="text"></param>
/// <param name="encoding">кодировка для получения байтов текста</param>
        public static string EncodeBase64(string text, System.Text.Encoding encoding)
        {
            // Example: "A" in UTF-8 is byte 0x41, which gives "QQ==". The same encoding must be
            // passed to DecodeBase64.
            byte[] encbuff = encoding.GetBytes(text);
            return System.Convert.ToBase64String(encbuff);
        }
/// <summary>
/// декодирование из Base64
/// </summary>
/// <param name="encodedText"></param>
/// <param name="encoding">кодировка для получения текста из байтов</param>
/// <returns></returns>
        public static string DecodeBase64(string encodedText, System.Text.Encoding encoding)
        {
            // Invalid Base64 throws FormatException.
            byte[] decbuff = System.Convert.FromBase64String(encodedText);
            return encoding.GetString(decbuff);
        }
        #region convertation
        public static DataClasses.DocumentHolder CreateDocumentFromXaml(string text, string dataFormat = null)
        {
            // Unlike SetRichTextContent, the default format here is XamlPackage.
            dataFormat = (dataFormat == null) ? DataFormats.XamlPackage : dataFormat;
            // Creates a temporary RichTextBox only to parse the text, so this must run on a thread
            // that can create WPF controls. A failed load leaves the document empty.
            RichTextBox box=new RichTextBox();
            SetRichTextContent(box, text, dataFormat);
            DataClasses.DocumentHolder documentHolder = new DataClasses.DocumentHolder();
            // Passes the parsed FlowDocument from the temporary box to the holder.
            documentHolder.set(box.Document);
            return documentHolder;
        }
        public static string ConvertHtmlToXamlTrimmed(string html)
        {
            if (null==html)
                return "";

            // The second argument is passed as true to the converter.
            string result_s = HtmlToXamlConverter.ConvertHtmlToXaml(html, true);

            // If the start marker is missing, the result is an empty string.
            if (0>result_s.IndexOf(DecryptString("8qs+EAtOnMUwmrgsOXsq8g==")))
                return "";

            result_s = result_s.Substring(result_s.IndexOf(DecryptString("8qs+EAtOnMUwmrgsOXsq8g==")));
            // Keeps the text from the first start marker through the end of the first end marker
            // after it.
            result_s = result_s.Substring(0, result_s.IndexOf(DecryptString("3mLEOnZCTrAsD/XDauDnvQ==")) + DecryptString("3mLEOnZCTrAsD/XDauDnvQ==").Length);

            // Deletes only the exact texts Margin="0" and Padding="0", leaving the spaces around
            // them in place.
            result_s = result_s.Replace("Margin=\"0\"", "");
            result_s = result_s.Replace("Padding=\"0\"", "");


            // Every occurrence of the start marker, not just the first, is replaced by a longer
            // start that adds attribute values built from quoted encrypted parts.
            return result_s.Replace(
                DecryptString("8qs+EAtOnMUwmrgsOXsq8g=="), 
                DecryptString("8qs+EAtOnMW6aQFbe3tH1A==")
                    + "\"" + DecryptString("B+tIIS6/hgsbWp0aBqKgjmGSUqs2Vfke22gyVhgVSyfi1rClNYpx+ZL9V0ujJ1IZNzRHtOIJqjy3rISfWic/Zg==") + "\"" 
                + DecryptString("A1c6y5rVh3/ml3M1h5MEhQ==") + "\"" + DecryptString("+IV7sd/WTpMwmrgsOXsq8g==") + "\" "
            );
        }
/// <summary>
///  из байтов в text
/// </summary>
/// <param name="bytes"></param>
/// <returns></returns>
        public static string BytesToString(byte[] bytes)
        {
            // Invalid UTF-8 sequences decode as U+FFFD.
            return Encoding.UTF8.GetString(bytes);
        }
/// <summary>
///  из text в байты
/// </summary>
/// <param name="text"></param>
/// <returns></returns>
        public static byte[] StringToBytes(string text)
        {
            // GetBytes writes no byte-order mark, so the byte count matches the encoded text
            // exactly.
            UTF8Encoding utf8encoding = new UTF8Encoding();
            return utf8encoding.GetBytes(text);
        }
/// <summary>
///  для получения строки из большого файла если её размер меньше Int32.MaxValue (2147483647)
/// </summary>
/// <param name="fs"></param>
/// <returns></returns>
        public static string ReadFileContent(FileStream fs)
        {
            // The buffer is sized from the whole file length but filled from the current Position.
            // The stream should be at position 0, or the tail stays zero bytes.
            byte[] buf4bytes_l = new byte[fs.Length];
            fs.Read(buf4bytes_l, 0, buf4bytes_l.Length);
            return BytesToString(buf4bytes_l);
        }
/// <summary>
///  для получения строки из большого файла если её размер меньше Int32.MaxValue (2147483647). Читает только количество байт длины length
/// </summary>
/// <param name="fs"></param>
/// <param name="length">максимальное количество читаемых байт</param>
/// <returns></returns>
        public static string ReadFileContentUpTo(FileStream fs, int length)
        {
            // Limits the read to the file length: a 10-byte file gives 10 bytes for length 100 and
            // 4 bytes for length 4. A negative length makes the array allocation throw.
            length = fs.Length > length ? length : (int)fs.Length;
            byte[] buf4bytes_l = new byte[length];
            fs.Read(buf4bytes_l, 0, length);
            return BytesToString(buf4bytes_l);
        }

        public static string ComputeMd5Hex(string text)
        {
            System.Security.Cryptography.MD5 hash_l = System.Security.Cryptography.MD5.Create();
            
            // The bytes come from Encoding.Default, the system code page, so the hash of non-ASCII
            // text depends on the machine's settings.
            byte[] bhash_l = hash_l.ComputeHash(Encoding.Default.GetBytes(text));

            StringBuilder builder_l = new StringBuilder();
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving a 32-character
            // string.
            for (int i = 0; i < bhash_l.Length; i++)
                builder_l.Append(bhash_l[i].ToString("x2"));

            return builder_l.ToString();
        }

/// <summary>
///  прячет текст в файл
/// </summary>
/// <param name="fs"></param>
/// <param name="text"></param>
        public static void WriteLengthPrefixedString(FileStream fs, string text)
        {
            // Record layout: one byte holding the number of digits, then the payload byte count as
            // decimal UTF-8 digits, then the UTF-8 payload. ReadLengthPrefixedString reads it
            // back.
            byte[] buf_l = StringToBytes(text);
            // Example: "héllo" is 6 UTF-8 bytes, so this is "6" and the record is 0x01, '6', then
            // the 6 payload bytes.
            byte[] banner_l=StringToBytes(buf_l.Length.ToString());
            // A byte count has at most 10 decimal digits, so the digit count always fits in one
            // byte.
            byte banner_length_l=(byte)banner_l.Length;
            fs.WriteByte(banner_length_l);
            fs.Write(banner_l, 0, banner_l.Length);
            fs.Write(buf_l, 0, buf_l.Length);
        }

/// <summary>
///  извлекает текст
/// </summary>
/// <param name="fs"></param>
/// <returns>текст</returns>
        public static string ReadLengthPrefixedString(FileStream fs)
        {
            string text_l = "";
            // The stream must be at the start of a record written by WriteLengthPrefixedString. At
            // end of stream ReadByte returns -1 and the array allocation below throws.
            int banner_length_length_l = fs.ReadByte();//определяет длину длины кода
            byte[] banner_length_code_l = new byte[banner_length_length_l];
            fs.Read(banner_length_code_l, 0, banner_length_length_l);
            int banner_length_l = 0;
            // Digits that do not parse leave the count at 0, so the method returns an empty
            // string.
            Int32.TryParse(UtilityHelpers.BytesToString(banner_length_code_l), out banner_length_l);//определяет длину кода
            byte[] buf_l = new byte[banner_length_l];
            // Reads from the position right after the digits. The stream is left just past this
            // record, so records can be read one after another in the order written.
            fs.Read(buf_l, 0, banner_length_l);
            text_l = UtilityHelpers.BytesToString(buf_l);
            return text_l;
        }
/// <summary>
///  прячет текст без банера
/// </summary>
/// <param name="fs"></param>
/// <param name="text"></param>
        public static void WriteRawString(FileStream fs, string text)
        {
            // No length is written, so a reader has to know the byte count or read to the end.
            byte[] buf_l = StringToBytes(text);
            fs.Write(buf_l, 0, buf_l.Length);
        }

/// <summary>
///  переписывает из одного файла в другой
/// </summary>
/// <param name="source"></param>
/// <param name="destination"></param>
        public static void CopyStream(FileStream source, FileStream destination)
        {
            // Copies 1000-byte chunks from the current position of source to the current position
            // of destination until Read returns 0. Neither stream is rewound, flushed or closed.
            byte[] buf = new byte[1000];
            int bytesCount;
            while ((bytesCount = source.Read(buf, 0, buf.Length)) > 0)
            {
                destination.Write(buf, 0, bytesCount);
            }
        }
        #endregion

/// <summary>
/// преобразование string в long с обработкой ошибки на 0
/// </summary>
/// <param name="text"></param>
/// <returns></returns>
        public static long stringToLong(string text)
        {
            //преобразование string в long с обработкой ошибки на 0
            long li = 0;
            // Same rule as ParseIntOrZero with a 64-bit range: text that cannot be parsed gives 0.
            Int64.TryParse(text, out li);
            return li;
        }

/// <summary>
///  получить значение регистра
/// </summary>
/// <param name="valueName"></param>
/// <returns></returns>
        public static string valueFromRegistryByKeyAsString(string valueName)
        {
            string result_l="";
            TryReadRegistryValue(RegistryHive.CurrentUser, DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), valueName, RegistryValueKind.String, out result_l);
            // TryReadRegistryValue leaves null for a missing value or one of another kind; that is
            // turned into an empty string here.
            if (null==result_l)
                result_l="";
            return result_l;
        }
        public static int valueFromRegistryByKeyAsInt(string valueName)
        {
            int result_l = 0;
            // Reads only values stored as DWord under the fixed current-user key; anything else
            // gives 0.
            TryReadRegistryValue<int>(RegistryHive.CurrentUser, DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), valueName, RegistryValueKind.DWord, out result_l);
            return result_l;
        }
        public static double valueFromRegistryByKeyAsDouble(string valueName)
        {
            double result_l = 0;
            // Reads a DWord and widens it, so the result is always a whole number. This pairs with
            // setRegistryValueAsDouble.
            TryReadRegistryValue<double>(RegistryHive.CurrentUser, DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), valueName, RegistryValueKind.DWord, out result_l);
            return result_l;
        }
/// <summary>
/// сохраняет значение в реестре
/// </summary>
/// <param name="keyName">имя значения</param>
/// <param name="value">сохраняемое значение</param>
        public static void setRegistryValueAsString(string keyName, string value)
        {
            RegistryKey software_r = Registry.CurrentUser.OpenSubKey(DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), true);
            // The key is created with read-write access if opening it for writing returned null.
            if (null == software_r) software_r = Registry.CurrentUser.CreateSubKey(DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), RegistryKeyPermissionCheck.ReadWriteSubTree);
            software_r.SetValue(keyName, value, RegistryValueKind.String);
            software_r.Close();
        }
        public static void setRegistryValueAsDouble(string keyName, double value)
        {
            RegistryKey software_r = Registry.CurrentUser.OpenSubKey(DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), true);
            if (null == software_r) software_r = Registry.CurrentUser.CreateSubKey(DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), RegistryKeyPermissionCheck.ReadWriteSubTree);
            // With DWord the double is stored as a 32-bit integer, so any fraction is lost: 2.5 is
            // stored as 2 and 3.7 as 4. Values outside the int range throw.
            software_r.SetValue(keyName, value, RegistryValueKind.DWord);
            software_r.Close();
        }
/// <summary>
///  получить размер файла (0 если его нет)
/// </summary>
/// <param name="fileName"></param>
/// <returns></returns>
        public static long getFileSize(string fileName)
        {
            long size = 0;
            try
            {
                if (File.Exists(fileName))
                {
                    // FileShare.ReadWrite lets the file be opened even while another handle is
                    // writing to it. Any error, like a missing file, gives 0.
                    FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    size = fs.Length;
                    fs.Close();
                }
            }
            catch (Exception) { }
            return size;
        }
/// <summary>
/// удаляет файл filename с обработкой исключения
/// </summary>
/// <param name="fileName"></param>
        public static void deleteFile(string fileName)
        {
            try
            {
                // Errors such as a locked file or missing permission are swallowed, so the file
                // may still exist afterwards.
                if (File.Exists(fileName)) File.Delete(fileName);
            }
            catch (Exception) { }
        }

        public static string convertHtmlToPlainText(string html)
        {
             // Deletes every tag and every &nbsp; without putting a space in their place, so
             // "a&nbsp;b" becomes "ab". Other entities are kept, and null input throws.
             string tempHtmlPlainText = Regex.Replace(html, @"<[^>]+>|&nbsp;", "").Trim();
             // Runs of two or more whitespace characters become one space, and a single newline is
             // kept. Example: "<p>a</p>\n\n<p>b</p>" becomes "a\n\nb", then "a b".
             string regexSearch_l = Regex.Replace(tempHtmlPlainText, @"\s{2,}", " ");
             return regexSearch_l;
        }

        public static void questionsShuffle()
        {
            ObservableCollection<DataClasses.Question2> ocTempQuestion_l = new ObservableCollection<DataClasses.Question2>();
            Random random_L = new Random();
            // Builds a shuffled copy by inserting item i at a random index from 0 to i. For A, B,
            // C that gives 1×2×3 = 6 equally likely orders.
            for (int i = 0; i < UtilityHelpers.CurrentApp.examQuestions.Count; i++)
            {
                ocTempQuestion_l.Insert(random_L.Next(0, i + 1), UtilityHelpers.CurrentApp.examQuestions[i]);
            }
            // Sets the property to a new collection object; code that still holds the old
            // collection keeps the old order.
            UtilityHelpers.CurrentApp.examQuestions = ocTempQuestion_l;
        }

/// <summary>
///  перегрузка метода получения символа алфавита по индексу
/// </summary>
/// <param name="indexValue"></param>
/// <returns></returns>
        public static string abcSymbolByIndex(int indexValue)
        {
            // With N symbols, a negative index gives the last symbol. An index of N-1 or more is
            // reduced modulo N, so N-1 stays N-1, N gives 0 and N+2 gives 2.
            if (0 > indexValue)
                indexValue = abcSymbols.Length - 1;
            else
                if (indexValue >= abcSymbols.Length - 1)
                    indexValue %= abcSymbols.Length;
            // Returns a single symbol as a string.
            return abcSymbols[indexValue].ToString();
        }
        
/// <summary>
///  получение индекса вхождения символа в алфавит
/// </summary>
/// <param name="abcSymbol"></param>
/// <returns></returns>
        public static int indexByAbcSymbol(string abcSymbol)
        {
            // IndexOf with a string argument is culture-sensitive. It returns -1 when the argument
            // is absent and 0 for an empty string.
            return abcSymbols.IndexOf(abcSymbol);
        }
        /// <summary>
        /// Decrypted once when the type is first used; a failure here makes the whole class
        /// unusable, since its static initialization fails.
        /// </summary>
        private static string abcSymbols = DecryptString("FPm9nqa6XHjrn/NfFwzIxWZRXIDzBxI0+WQv558lMmM=");

        /// <summary>
        /// The only document ConvertRichTextFormat uses; it is cleared at the start of each call.
        /// </summary>
        private static FlowDocument conversionDocument = new FlowDocument();
    }
}
