/*
 * One navigation menu entry: id, title, icon source and the page type to open.
 */
using ConferenceSchedule.Model;
using System;
using Xamarin.Forms;

namespace ConferenceSchedule.Model.Navigation
{
    public class NavigationMenuItem 
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
