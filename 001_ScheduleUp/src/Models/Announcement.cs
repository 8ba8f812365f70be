/*
 * A data model holding an announcement's identifier, message text and the date it was added.
 */
using ScheduleUp.ViewModels;
using System;
using System.Runtime.CompilerServices;

namespace ScheduleUp.Models
{
    public class Announcement : BaseModel
    {

        public string Id { get; set; }
        public string TextMessage { get; set; }
        public DateTime AnnouncementDateAdded { get; set; }

    }
}
