#region Using directives

using System;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.ResourceProvider;
using System.Web;

#endregion

namespace ZallaLio.WebDAV.Resources {
    /// <summary>
    /// A WebDAV resource (file/collection/calendar)
    /// </summary>
    public class WebDAVResource {
        /// <summary>
        /// Stores the list of properties this resource actually has.
        /// </summary>
        public WebDAVPropertyCollection Properties { get; set; }
        
        /// <summary>
        /// Constructor for a WebDAVResource
        /// </summary>
        public WebDAVResource() {
            this.Properties = new WebDAVPropertyCollection();
        }

        /// <summary>
        /// The resource path
        /// </summary>
        public string ResourcePath {
            get {
                // The path is read from the "resourcepath" property; if it is missing, the path is
                // empty, which then appears as an empty href.
                WebDAVProperty PathProperty = this.Properties["resourcepath"];
                if (PathProperty != null) {
                    return PathProperty.Value;
                }
                return "";
            }
        }

        /// <summary>
        /// Gets the ETag of this resource
        /// </summary>
        public virtual string ETag {
            get {
                return "";
            }
        }

		/// <summary>
		/// Gets whether this resource meets the requested calendar query filter (compared to requested properties returned in a search for example).
		/// </summary>
		/// <param name="filter">The requested filter to match up against.</param>
		/// <returns>True if it matches the filter.</returns>
		public virtual bool MeetsCalQueryFilter(CalQueryFilter filter) {
			// The base resource matches every filter, so only subclasses that override this
			// actually narrow a query.
			return true;
		}

		/// <summary>
		/// Gets whether this resource meets the requested ab query filter (compared to requested properties returned in a search for example).
		/// </summary>
		/// <param name="filter">The requested filter to match up against.</param>
		/// <returns>True if it matches the filter.</returns>
		public virtual bool MeetsABQueryFilter(ABQueryFilter filter) {
			return true;
		}

        /// <summary>
        /// Both output collections are cleared first, so callers may reuse them. A null request
        /// means every property of this resource is looked up; for an allprop or propname request,
        /// that yields all properties, with nothing not found.
        /// </summary>
        public void GetPropertyValues(WebDAVPropertyCollection requested, WebDAVPropertyCollection found, WebDAVPropertyCollection notFound) {
            found.Clear();
            notFound.Clear();
            WebDAVPropertyCollection FindProps = requested == null ? this.Properties.Clone() : requested.Clone();

            foreach (WebDAVProperty Prop in FindProps) {
                String PropName = Prop.Name;
                // The lookup is by name; a property of that name in another namespace is not the
                // one requested.
                WebDAVProperty FoundProp = this.Properties[PropName];
                if (FoundProp == null || FoundProp.Namespace != Prop.Namespace) {
                    notFound.Add(Prop.Clone());
                } else {
                    // Clones are returned so that callers cannot change the resource's own
                    // properties.
                    found.Add(FoundProp.Clone());
                }
            }
        }
    }
}
