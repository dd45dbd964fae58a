/*
 * Holds one alert's id, title, body, date and importance as public fields and formats a one-line
 * summary of them.
 */
using System;

namespace Syvetix.ProPTO
{
    public class Alert
    {
        public int ID;
        public string Title;
        public string Body;
        public DateTime AlertDate;
        public string Importance;

        public Alert(int ID, string title, string body, DateTime alertDate, string importance)
        {
            this.ID = ID;
            this.Title = title;
            this.Body = body;
            this.AlertDate = alertDate;
            this.Importance = importance;
        }

        public override string ToString()
        {
            // Body and ID are left out, and the short date format follows the current culture.
            return this.AlertDate.ToShortDateString() + ": " + this.Importance + " - " + this.Title;
        }
    }
}
