using System.IO;
using System.Text;

namespace AndoridSyncGuide
{
    /// <summary>
    /// A vCard 3.0 being built: its lines (Items) and its e-mail addresses, written out by ToFile.
    /// Values are put in as they are to be written, escaped where the format needs it.
    /// </summary>
    public class vCardTool
    {
        private ItemCollection m_pItems = new ItemCollection();
        private EmailAddressCollection m_pEmailAddresses;

        public ItemCollection Items
        {
            get { return m_pItems; }
        }

        public EmailAddressCollection EmailAddresses
        {
            get
            {
                if (m_pEmailAddresses == null)
                {
                    m_pEmailAddresses = new EmailAddressCollection(this);
                }
                return m_pEmailAddresses;
            }
        }

        /// <summary>
        /// Writes the card as UTF-8.
        /// </summary>
        public void ToFile(string file)
        {
            StringBuilder card = new StringBuilder("BEGIN:VCARD\r\nVERSION:3.0\r\n");
            foreach (Item item in m_pItems)
            {
                card.Append(item.ToItemString()).Append("\r\n");
            }
            card.Append("END:VCARD\r\n");
            File.WriteAllText(file, card.ToString(), new UTF8Encoding(false));
        }
    }
}
