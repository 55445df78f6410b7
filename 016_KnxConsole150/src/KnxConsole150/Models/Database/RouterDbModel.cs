/*
 * Defines the stored router record: connection settings, flags and addresses, plus navigation
 * collections to its clients and tunneling slots. Two secrets, the passphrase and the key ring
 * password, are persisted only as encrypted strings. Each has a matching non-mapped internal
 * property that creates a new Encryption instance on every access, decrypting on get and
 * encrypting on set. Code should assign secrets through those wrappers so that the mapped columns
 * always hold encrypted text.
 */
using KnxConsole150.Helper;
using Knx150ClientApi.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace KnxConsole150.Models.Database
{
    public class RouterDbModel
    {
        public RouterDbModel()
        {
        }

        [Key]
        public Guid ID { get; set; }

        public string HardwareID { get; set; }

        public string ConnectionString { get; set; }

        public InterfaceType InterfaceType { get; set; }

        /// <summary>
        /// Use internal for crypt storage only
        /// </summary>
        [NotMapped]
        internal string DecryptedPassphrase
        {
            get
            {
                // Null or empty stored text returns null without calling Decrypt.
                if (Passphrase is null || Passphrase == string.Empty) return null;

                Encryption enc = new Encryption();
                return enc.Decrypt(Passphrase, false);
            }
            set
            {
                /// Passphrase is required in the entity model, must be non nullable for migrations
                /// and null when saved as passphrase
                /// "" (empty string) can be used when router is located in another network element
                /// than the client to detect the wrong passphrase when connecting
                if (value == string.Empty)
                {
                    // An empty string is not encrypted as itself. The result of encrypting null is
                    // stored instead, so the column stays non-null.
                    Encryption enc = new Encryption();
                    Passphrase = enc.Encrypt(null);
                }
                else
                {
                    // Any other value, including null, is passed to Encrypt unchanged.
                    Encryption enc = new Encryption();
                    Passphrase = enc.Encrypt(value);
                }
            }
        }

        /// <summary>
        /// Holds the encrypted passphrase that gets persisted. Set it through DecryptedPassphrase
        /// rather than directly.
        /// </summary>
        public string Passphrase { get; set; }

        public string Name { get; set; }

        public bool LogAllCommunication { get; set; }

        public bool ConnectOnAppStart { get; set; }

        public int? ReconnectTimeout { get; set; }

        public bool? UseNat { get; set; }

        public string IPAddress { get; set; }

        public short? IPPort { get; set; }

        public string LocalAddress { get; set; }

        public string IndividualAddress { get; set; }

        public string MulticastAddress { get; set; }

        public string SlotToConnect { get; set; }

        public bool? SupportsSecure { get; set; }

        public string KeyRingName { get; set; }

        public string KeyRingPassword { get; set; }

        /// <summary>
        /// Use internal for crypt storage only
        /// </summary>
        [NotMapped]
        internal string DecryptedKeyRingPassphrase
        {
            get
            {
                // Null or empty stored text returns null without calling Decrypt.
                if (KeyRingPassword is null || KeyRingPassword == string.Empty) return null;

                Encryption enc = new Encryption();
                return enc.Decrypt(KeyRingPassword, false);
            }
            set
            {
                /// KeyRing password is only optional for client connections
                if (value is null)
                {
                    // Null clears the column directly. Unlike the passphrase wrapper, an empty
                    // string falls through to Encrypt as given.
                    KeyRingPassword = null;
                }
                else
                {
                    Encryption enc = new Encryption();
                    KeyRingPassword = enc.Encrypt(value);
                }
            }
        }

        public string UsbDeviceID { get; set; }

        public string UsbDevicePath { get; set; }

        /// <summary>
        /// The virtual navigation collection lets the data layer load the clients belonging to this
        /// router.
        /// </summary>
        public virtual ICollection<ClientDBModel> Clients { get; set; }

        public virtual ICollection<TunnelingSlotDbModel> TunnelingSlots { get; set; }
    }

    public class TunnelingSlotDbModel
    {
        public TunnelingSlotDbModel()
        {
        }

        /// <summary>
        /// There is no Key attribute here. The property name ID matches the entity framework key
        /// convention.
        /// </summary>
        public Guid ID { get; set; }

        public string IndividualAddress { get; set; }

        /// <summary>
        /// Slot status is stored as a plain int.
        /// </summary>
        public int Status { get; set; }
    }
}
