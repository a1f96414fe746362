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
                // Truncates to at most 85 characters. A null or empty Description gives an empty
                // string.
                if (!string.IsNullOrEmpty(this.Description))
                    return Description.Substring(0, Math.Min(this.Description.Length,85));
                else
                    return string.Empty;
        } 
        }
    }
}
