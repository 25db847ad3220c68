using System;
using System.ComponentModel;

namespace TALVIDEX.Common.Localiser
{
    /// <summary>
    /// Property grid category whose text is the Localisation resource named by the key (e.g.
    /// "GCA__General"). Being a CategoryAttribute, it also works on objects that are not a
    /// GlobalisedObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class GlobalCategoryAttribute : CategoryAttribute
    {
        private string resourceKey;

        public GlobalCategoryAttribute(string resourceKey)
            : base(resourceKey)
        {
            this.resourceKey = resourceKey;
        }

        /// <summary>
        /// Key of the Localisation resource that holds the category text.
        /// </summary>
        public string ResourceKey
        {
            get { return resourceKey; }
        }

        protected override string GetLocalizedString(string value)
        {
            return Localisation.ResourceManager.GetString(value, Localisation.Culture);
        }
    }

    /// <summary>
    /// Property grid description whose text is the Localisation resource named by the key
    /// ("&lt;Owner&gt;_GDA_&lt;Property&gt;").
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class GlobalDescriptionAttribute : DescriptionAttribute
    {
        private string resourceKey;

        public GlobalDescriptionAttribute(string resourceKey)
            : base(resourceKey)
        {
            this.resourceKey = resourceKey;
        }

        /// <summary>
        /// Key of the Localisation resource that holds the description text.
        /// </summary>
        public string ResourceKey
        {
            get { return resourceKey; }
        }

        /// <summary>
        /// The localised text, or the key itself when the resources have no entry for it.
        /// </summary>
        public override string Description
        {
            get { return Localisation.ResourceManager.GetString(resourceKey, Localisation.Culture) ?? resourceKey; }
        }
    }

    /// <summary>
    /// Property grid display name whose text is the Localisation resource named by the key
    /// ("&lt;Owner&gt;_GPA_&lt;Property&gt;").
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class GlobalPropertyAttribute : DisplayNameAttribute
    {
        private string resourceKey;

        public GlobalPropertyAttribute(string resourceKey)
            : base(resourceKey)
        {
            this.resourceKey = resourceKey;
        }

        /// <summary>
        /// Key of the Localisation resource that holds the display name.
        /// </summary>
        public string ResourceKey
        {
            get { return resourceKey; }
        }

        /// <summary>
        /// The localised name, or the key itself when the resources have no entry for it.
        /// </summary>
        public override string DisplayName
        {
            get { return Localisation.ResourceManager.GetString(resourceKey, Localisation.Culture) ?? resourceKey; }
        }
    }
}
