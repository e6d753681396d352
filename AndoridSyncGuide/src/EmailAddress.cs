using System;

namespace AndoridSyncGuide
{
    /// <summary>
    /// A vCard EMAIL line, with its type.
    /// </summary>
    public class EmailAddress
    {
        internal EmailAddress(Item item, EmailAddressType_enum type, string emailAddress)
        {
            Item = item;
            EmailType = type;
            Email = emailAddress;
        }

        public Item Item { get; private set; }

        public EmailAddressType_enum EmailType { get; private set; }

        public string Email { get; private set; }

        /// <summary>
        /// Reads an EMAIL line, such as EMAIL;TYPE=INTERNET,PREF:someone@example.com.
        /// </summary>
        internal static EmailAddress Parse(Item item)
        {
            EmailAddressType_enum type = EmailAddressType_enum.NotSpecified;
            foreach (string token in (item.ParametersString ?? "").ToUpper().Split(';', ',', '='))
            {
                switch (token.Trim())
                {
                    case "PREF":
                        type |= EmailAddressType_enum.Preferred;
                        break;
                    case "INTERNET":
                        type |= EmailAddressType_enum.Internet;
                        break;
                    case "X400":
                        type |= EmailAddressType_enum.X400;
                        break;
                }
            }
            return new EmailAddress(item, type, item.Value);
        }

        /// <summary>
        /// The parameters for an EMAIL line of that type, such as TYPE=INTERNET,PREF; empty when none is set.
        /// </summary>
        internal static string EmailTypeToString(EmailAddressType_enum type)
        {
            string types = "";
            if ((type & EmailAddressType_enum.Internet) != 0)
            {
                types += ",INTERNET";
            }
            if ((type & EmailAddressType_enum.Preferred) != 0)
            {
                types += ",PREF";
            }
            if ((type & EmailAddressType_enum.X400) != 0)
            {
                types += ",X400";
            }
            return types.Length == 0 ? "" : "TYPE=" + types.Substring(1);
        }
    }
}
