using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace KnxConsole150.Models.Database
{
    public class ClientDBModel
    {
        public ClientDBModel()
        {
        }

        /// <summary>
        /// Primary key: client names are unique, they also key the websocket connections and queues.
        /// </summary>
        [Key]
        public string Name { get; set; }

        /// <summary>
        /// PBKDF2 hash of the password (20 bytes), see QueueManagement.AddClient.
        /// </summary>
        public byte[] HashedPassword { get; set; }

        public byte[] Salt { get; set; }

        public bool EmptyQueuesOnLogin { get; set; }

        /// <summary>
        /// Routers this client subscribed to; the other side is RouterDbModel.Clients.
        /// </summary>
        public virtual ICollection<RouterDbModel> Routers { get; set; }
    }
}
