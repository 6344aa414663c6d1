/*
 * Plain data holder for one menu entry: an id, a title, an icon string and the page type to open.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using TimeEntryV3.Views;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace TimeEntryV3.Views
{
    public class MasterDetailPage1MenuItem
    {
        public MasterDetailPage1MenuItem()
        {
            // Every new entry targets MasterDetailPage1Detail until TargetType is reassigned.
            TargetType = typeof(MasterDetailPage1Detail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public string ImgIcon { get; set; }

        public Type TargetType { get; set; }
    }
}
