/*
 * Defines the queued e-mail row, exposes it on DataContext as the NotificationQueue table, and
 * maps it to a table of that name when the EF Core model is built.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>An e-mail waiting to be sent by the background job (the NotificationQueue table).</summary>
    public class NotificationQueueItem
    {
        public int ID { get; set; }
        public string SenderName { get; set; }
        public int SenderUserID { get; set; }
        public int RecipientUserID { get; set; }
        public string Email { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime DateQueued { get; set; }
        public DateTime? DateSent { get; set; }
        /// <summary>
        /// A plain int that reads 0 on a new row; nothing here changes it.
        /// </summary>
        public int Attempts { get; set; }
        public string LastError { get; set; }
    }

    public partial class DataContext
    {
        public Table<NotificationQueueItem> NotificationQueue { get { return GetTable<NotificationQueueItem>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingNotifications(ModelBuilder modelBuilder)
        {
            // The table name is set here because it differs from the class name,
            // NotificationQueueItem.
            modelBuilder.Entity<NotificationQueueItem>().ToTable("NotificationQueue");
        }
    }
}
