using System;
using System.IO;

namespace AndoridSyncGuide
{
    /// <summary>
    /// Exports the phone's contacts into the folder Contact in tmpFolder, one vCard file per contact
    /// named by its id.
    /// </summary>
    public class ContactSync : SyncInterface
    {
        private ContactsDB contactsDB;
        private string tmpFolder = string.Empty;

        public ContactSync(AndroidImplement android, string tmpFolder)
        {
            this.tmpFolder = tmpFolder;

            contactsDB = ContactsDB.CreateInstance(android);
        }

        public event EventHandler<SyncProgressEventArgs> SyncProgress;

        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        /// <summary>
        /// Returns true when every contact was written; SyncCompleted is raised at the end.
        /// </summary>
        public bool Export()
        {
            SyncCompletedEventArgs args = new SyncCompletedEventArgs("contact");
            bool ret = false;
            try
            {
                if (contactsDB != null)
                {
                    Contacts contacts = contactsDB.GetContacts();
                    string folder = Path.Combine(tmpFolder, "Contact");
                    Common.CheckFolder(folder);
                    SyncProgressEventArgs e = new SyncProgressEventArgs(0, contacts.Count, "contact");
                    foreach (PeopleInfo people in contacts.Values)
                    {
                        BuildCard(people).ToFile(Path.Combine(folder, people.PersonId + ".vcf"));

                        if (SyncNotify.Progress(this, SyncProgress, e, "AndroidSyncGuide.Message.Contact", "正在导出联系人...( {0}/{1} )")) break;
                    }
                    ret = !e.Cancel;
                }
            }
            catch (Exception ex)
            {
                args.LastErr = ex;
            }

            return SyncNotify.Completed(this, SyncCompleted, args, ret);
        }

        private static vCardTool BuildCard(PeopleInfo people)
        {
            vCardTool card = new vCardTool();
            card.Items.Add("FN", null, Escape(people.PersonName));
            card.Items.Add("N", null, Escape(people.PersonName) + ";;;;");
            foreach (PhoneInfo phone in people.Phones)
            {
                card.Items.Add("TEL", "TYPE=" + PhoneTypeToString(phone.PhoneType) + (phone.Isprimary ? ",PREF" : ""), Escape(phone.Number));
            }
            foreach (OtherContMethInfo method in people.OtherContMeths)
            {
                if (method.ContMethkind == ContMethkind.Email)
                {
                    card.EmailAddresses.Add(method.Isprimary ? EmailAddressType_enum.Internet | EmailAddressType_enum.Preferred : EmailAddressType_enum.Internet, method.ContMethName);
                }
                else if (method.ContMethkind == ContMethkind.PostalAddress)
                {
                    // The phone keeps an address as one text, written here as the street.
                    string type = method.CaptionType == CaptionType.Home ? "TYPE=HOME" : method.CaptionType == CaptionType.Work ? "TYPE=WORK" : null;
                    card.Items.Add("ADR", type, ";;" + Escape(method.ContMethName) + ";;;;");
                }
            }
            foreach (OrganizationsInfo org in people.OrgInfos)
            {
                card.Items.Add("ORG", null, Escape(org.OrgName));
                if (!string.IsNullOrEmpty(org.Position))
                {
                    card.Items.Add("TITLE", null, Escape(org.Position));
                }
            }
            if (!string.IsNullOrEmpty(people.Notes))
            {
                card.Items.Add("NOTE", null, Escape(people.Notes));
            }
            if (people.Photo.Data != null)
            {
                card.Items.Add("PHOTO", "ENCODING=b;TYPE=BMP", people.ConvertImageToBase64(people.Photo.Data));
            }
            return card;
        }

        private static string PhoneTypeToString(PhoneType type)
        {
            switch (type)
            {
                case PhoneType.HomeTel:
                    return "HOME,VOICE";
                case PhoneType.MobileTel:
                    return "CELL,VOICE";
                case PhoneType.WorkTel:
                    return "WORK,VOICE";
                case PhoneType.WorkFax:
                    return "WORK,FAX";
                case PhoneType.HomeFax:
                    return "HOME,FAX";
                case PhoneType.Pager:
                    return "PAGER";
                default:
                    return "VOICE";
            }
        }

        /// <summary>
        /// vCard 3.0 text: backslash, comma, semicolon and line breaks escaped.
        /// </summary>
        private static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }
    }
}
