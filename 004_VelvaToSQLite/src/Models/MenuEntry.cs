/*
 * Describes one menu entry and its picture, both as an integer handle and as a COM StdPicture,
 * with nested child entries that make a tree.
 */
using stdole;
using System.Collections.Generic;

namespace VelvaTo.SQLite.Models
{
    public class MenuEntry
    {
        #region PROPERTIES

        public int PictureHandle { get; set; }
        public string PictureName { get; set; }
        public string ParentID { get; set; }
        public string CommandID { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Starts as an empty list, so a leaf entry has no children but is not null.
        /// </summary>
        public List<MenuEntry> ChildItems { get; set; } = new List<MenuEntry>();
        public bool BeginGroup { get; set; }
        public StdPicture Picture { get; set; }

        #endregion
    }
}
