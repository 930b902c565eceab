using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class Cookie
    {
        public enum SameSiteValue { Unspecified, None, Lax, Strict};

        public String Name { get; set; }
        public String Value { get; set; }
        public String Path { get; set; }
        public Boolean Secure { get; set; }
        public SameSiteValue SameSite { get; set; }

        /// <summary>
        /// A null or empty path keeps the default "/".
        /// </summary>
        public Cookie(String name, String value) : this(name, value, null) { }

        public Cookie(String name, String value, String path) : this()
        {
            Name = name;
            Value = value;
            
            if (!string.IsNullOrEmpty(path))
                Path = path;
        }

        private Cookie()
        {
            //defaults
            Path = "/";
            Secure = false;
            SameSite = SameSiteValue.Unspecified;
        }

        /// <summary>
        /// Gets the header value for this cookie: name, value and path, followed by the SameSite and secure attributes when set.
        /// This uses the spec "RFC 6265 5.2" described here: http://tools.ietf.org/html/rfc6265#section-5.2
        /// </summary>
        public String GetHeaderValue()
        {
            // Name and value are put in the header unescaped. For Name "a", Value "b" and Secure
            // set, this gives "a=b; path=/; secure".
            var header = string.Format("{0}={1}; path={2}{3}", Name, Value, Path, GetAttributeString());
            return header;
        }

	    private String GetAttributeString()
	    {
	        String returnValue = "";
            // Unspecified leaves SameSite out; None is written out as is.
            if (SameSite != SameSiteValue.Unspecified) returnValue += string.Format("; SameSite={0}", SameSite.ToString());
            if (Secure) returnValue += "; secure";

	        return returnValue;
	    }
    }
}
