using System;
using System.Linq;

namespace GalleTo.Code
{
    public abstract class ISBAItem
    {
        public abstract string Title { get; }
        public abstract string Url { get; }
        public abstract string Description { get; }
        public string ShortDescription 
        {
            get 
            {
                // Truncates to at most 85 characters. Description must not be null, since only the
                // empty string is handled.
                if (this.Description != string.Empty)
                    return Description.Substring(0, Math.Min(this.Description.Length,85));
                else
                    return string.Empty;
        } 
        }
    }
}
