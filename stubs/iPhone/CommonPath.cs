// Part of the iPhoneInterface stand-in (see iPhoneInterface.cs): the device paths of the
// databases the project works on. Below firmware 1.1.3 (VersionNumber 113) they lie under
// /private/var/root, from then on under /private/var/mobile.
namespace PriviZo.Mobile.iPhone
{
    public class CommonPath
    {
        private readonly string library;

        public CommonPath(int versionNumber)
        {
            library = versionNumber >= 113 ? "/private/var/mobile/Library/" : "/private/var/root/Library/";
        }

        public string Calendar_Folder { get { return library + "Calendar"; } }
        public string Calendar_DB { get { return library + "Calendar/Calendar.sqlitedb"; } }
        public string SMS_Folder { get { return library + "SMS"; } }
        public string SMS_DB { get { return library + "SMS/sms.db"; } }
        public string AddressBook_Folder { get { return library + "AddressBook"; } }
        public string AddressBook_DB { get { return library + "AddressBook/AddressBook.sqlitedb"; } }
        public string AddressBookImages_DB { get { return library + "AddressBook/AddressBookImages.sqlitedb"; } }
    }
}
