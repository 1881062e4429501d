/*
 * A plain holder of six settable string properties with no logic of its own; any meaning comes
 * from the code that fills it.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Graphics;
using Android.Widget;
using Android.Net;
using Android.OS;
using Android.App;
using Dapper;
using Mono.Data.Sqlite;

namespace SpecDroid
{
    public class TableItem
    {
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public string Text3 { get; set; }
        public string Text4 { get; set; }
        public string DT { get; set; }
        public string Filename { get; set; }
    }
}
