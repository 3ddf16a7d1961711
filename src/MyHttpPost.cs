using System;
using System.Net;
using System.IO;
using System.Text;

namespace Belriren
{
    /// <summary>
    /// Classe per l' invio di comandi su rete locale tramite richiesta HTTP.
    /// </summary>
    public class MyHttpPost
    {
        /// <summary>
        /// Stringaper l'accapo.
        /// </summary>
        public const string CRLF = "\r\n";
        /// <summary>
        /// Richiesta HTTP.
        /// </summary>
        protected HttpWebRequest Request;
        /// <summary>
        /// Stezo di memoria per scandire i caratteri da inviare.
        /// </summary>
        protected MemoryStream MemStream;
        /// <summary>
        /// Variabile che contiene il contatore di contesto per l' invio del messaggio.
        /// </summary>
        protected string Boundary = "Belriren------" + DateTime.Now.Ticks.ToString();

        /// <summary>
        /// Inizializza un nuovo oggetto di classe HttpPost sull' indirizzo aURL, inviando come user agent "Plant-IS".
        /// </summary>
        /// <param name="aUrl">Indirizzo al quale l'HTTP request dovrà essere inviata La variabile dovrà contenere indirizzo IP più porta. Esempio: "192.168.0.1/pages/Device.asxm"</param>
        /// <param name="aUserName">Variabile contenente lo Username di accesso alla pagina. Se impostata a "" non è richiesta alcuna particolare autentificazione</param>
        /// <param name="aPassword">Variabile contenente la Password di accesso alla pagina.</param>
        public MyHttpPost(string aUrl, string aUserName, string aPassword)
        {
            Request = (HttpWebRequest)HttpWebRequest.Create(aUrl);
            Request.Accept = "*/*";
            // An empty Expect keeps the request from waiting for a 100-Continue reply before
            // sending the body.
            Request.Expect = "";
            Request.AllowWriteStreamBuffering = true;
            // The boundary is built from the current tick count when the object is created, and
            // the same value must open every part and close the body.
            Request.ContentType = "multipart/form-data; boundary="+Boundary;
            Request.KeepAlive = true;
            Request.Method = "POST";
            Request.ProtocolVersion = HttpVersion.Version11;
            Request.UserAgent = "Plant-IS";
            Request.Timeout = 30000;

            // Credentials are set only when both user name and password are non-empty; with either
            // one empty the request goes out without authentication. The non-short-circuit & means
            // a null argument throws here.
            if (aUserName != "" & aPassword != "")
            {
                Request.Credentials = new NetworkCredential(aUserName, aPassword);
                Request.PreAuthenticate = true;
            }

            MemStream = new MemoryStream();
        }

        /// <summary>
        /// Scrive sullo stezo le variabili di tipo stringa da inviare.
        /// </summary>
        /// <param name="fieldName">Variabile di tipo stringa contenente il nome della variabile da trasferire.</param>
        /// <param name="fieldValue">Variabile di tipo stringa contenente il valore della variaile da trasferire.</param>
        public void WriteText(string fieldName, string fieldValue)
        {
            StringBuilder str = new StringBuilder();
            str.Append("--"+Boundary);
            str.Append(CRLF);
            str.Append(string.Format("Content-Disposition: form-data; name=\"{0}\"", fieldName));
            str.Append(CRLF);
            str.Append("Content-Type: text/plain");
            str.Append(CRLF);
            str.Append(CRLF);
            str.Append(fieldValue);
            str.Append(CRLF);

            WriteStringToStream(MemStream, str.ToString());
        }

        /// <summary>
        /// Scrive sullo stezo la stinga rappresentante il file da inviare.
        /// </summary>
        /// <param name="fieldName">Variabile di tipo stringa contenente il tipo di file da trasferire (html, text, ecc..).</param>
        /// <param name="fileName">Variabile di tipo stringa contenente il percorso completo del file da trasferire.</param>
        /// <param name="mimeType">Variabile di tipo stringa contenente il tipo di file da trasferire.</param>
        public void WriteFile(string fieldName, string fileName, string mimeType)
        {
            StringBuilder str = new StringBuilder();
            str.Append("--"+Boundary);
            str.Append(CRLF);
            // The full path passed in as fileName is also sent to the device as the part's file
            // name.
            str.Append(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", fieldName, fileName));
            str.Append(CRLF);
            str.Append(string.Format("Content-Type: {0}", mimeType));
            str.Append(CRLF);
            str.Append("Content-Transfer-Encoding: binary");
            str.Append(CRLF);
            str.Append(CRLF);

            WriteStringToStream(MemStream, str.ToString());

            using (Stream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                BinaryReader binReader = new BinaryReader(fileStream);
                Byte[] buffer = new Byte[4096];
                int bytesRead = 0;
                // Copies the file in 4096-byte chunks until Read returns 0, so an empty file gives
                // an empty part.
                while ((bytesRead = binReader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    MemStream.Write(buffer, 0, bytesRead);
                }
            }
            // The CRLF after the file bytes separates the contents from the next boundary line.
            WriteStringToStream(MemStream, CRLF);
        }

        private void WriteStringToStream(Stream netStream, string text)
        {
            // Headers and text fields are encoded as ASCII, so any non-ASCII character in a field
            // name, value or file name is replaced rather than sent as written.
            Byte[] postData = Encoding.ASCII.GetBytes(text);
            netStream.Write(postData, 0, postData.Length);
        }

        /// <summary>
        /// Invia la richiesta HTTP.
        /// </summary>
        /// <returns>Ritorna una variabile di tipo stringa contenente la risposta inviata dal dispositivo.</returns>
        public string SendRequest()
        {
            StringBuilder str = new StringBuilder();
            // The closing delimiter is the boundary with a trailing "--"; it is appended on every
            // call, so a second SendRequest on the same object would add another terminator after
            // the first.
            str.Append("--"+Boundary+"--");
            str.Append(CRLF);
            WriteStringToStream(MemStream, str.ToString());

            // Every part is buffered in memory until this point, so the whole body, including any
            // file contents, is held in RAM at once; this lets ContentLength be set exactly before
            // the request stream is opened.
            MemStream.Position = 0;
            byte[] tempBuffer = MemStream.ToArray();
            Request.ContentLength = tempBuffer.Length;
            using (Stream netStream = Request.GetRequestStream())
            {
                netStream.Write(tempBuffer, 0, tempBuffer.Length);
                netStream.Close();
            }
            // GetResponse throws on a timeout (30 s) or on an error status, and in that case no
            // text is returned.
            HttpWebResponse response = (HttpWebResponse)Request.GetResponse();
            string retVal;
            try
            {
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    retVal = sr.ReadToEnd();
                }

            }
            finally
            {
                response.Close();
            }

            return retVal;
        }


    }
}
