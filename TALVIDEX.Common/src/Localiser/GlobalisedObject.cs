/*
 * Every ICustomTypeDescriptor call is answered by TypeDescriptor's reflected defaults, except
 * GetProperties and GetPropertyOwner. GetProperties wraps each reflected property in a
 * GlobalisedPropertyDescriptor. The wrapper looks up its display name, category and description in
 * the Localisation resources each time they are read, using the key of the matching Global
 * attribute. When there is no attribute or no resource text, it falls back to the wrapped
 * descriptor's own text. Reading and writing values, resetting them and value-changed handlers all
 * pass straight through to the wrapped descriptor.
 */
using System;
using System.ComponentModel;

namespace TALVIDEX.Common.Localiser
{
    /// <summary>
    /// Base of the objects shown in a PropertyGrid. Its type descriptor hands out each property
    /// wrapped so that the display name, category and description are read from the Localisation
    /// resources named by the property's GlobalProperty, GlobalCategory and GlobalDescription
    /// attributes; a property without one of them keeps the ordinary value.
    /// </summary>
    public class GlobalisedObject : ICustomTypeDescriptor
    {
        #region ICustomTypeDescriptor

        public AttributeCollection GetAttributes()
        {
            // Passing true makes TypeDescriptor skip this object's custom descriptor and use
            // reflection, which keeps these calls from coming back into this class; the same holds
            // for every other forwarded call here.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // The base collection is fetched first and wrapped afterwards, so the localised texts
            // play no part in which properties are listed or, in the overload below, which pass
            // the attribute filter.
            return GlobaliseProperties(TypeDescriptor.GetProperties(this, true));
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GlobaliseProperties(TypeDescriptor.GetProperties(this, attributes, true));
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The object owns all of its properties itself, so the component passed to the wrapped
            // descriptors' value calls is this object.
            return this;
        }

        #endregion

        private static PropertyDescriptorCollection GlobaliseProperties(PropertyDescriptorCollection baseProps)
        {
            // The wrappers are built anew on each call and keep the base order, so three reflected
            // properties give three wrappers in the same order.
            PropertyDescriptor[] props = new PropertyDescriptor[baseProps.Count];
            for (int i = 0; i < baseProps.Count; i++)
            {
                props[i] = new GlobalisedPropertyDescriptor(baseProps[i]);
            }
            // The true argument makes the returned collection read-only.
            return new PropertyDescriptorCollection(props, true);
        }

        /// <summary>
        /// Text of a Localisation resource, or null when there is none for the key.
        /// </summary>
        private static string GetLocalisedString(string key)
        {
            // A missing key gives null here, and that null is what makes each descriptor property
            // fall back to the wrapped descriptor's text.
            return Localisation.ResourceManager.GetString(key, Localisation.Culture);
        }

        /// <summary>
        /// A property of a GlobalisedObject: value access goes to the wrapped descriptor, the
        /// texts come from the Localisation resources.
        /// </summary>
        private class GlobalisedPropertyDescriptor : PropertyDescriptor
        {
            private PropertyDescriptor basePropertyDescriptor;

            /// <summary>
            /// The base constructor takes the wrapped descriptor's name and attributes, so Name and
            /// Attributes match the property being wrapped.
            /// </summary>
            public GlobalisedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor)
                : base(basePropertyDescriptor)
            {
                this.basePropertyDescriptor = basePropertyDescriptor;
            }

            public override string DisplayName
            {
                get
                {
                    // The attribute and resource are looked up on every read rather than cached,
                    // so a change of Localisation.Culture shows the next time the grid asks for
                    // the name.
                    GlobalPropertyAttribute attr = (GlobalPropertyAttribute)basePropertyDescriptor.Attributes[typeof(GlobalPropertyAttribute)];
                    if (attr != null)
                    {
                        string s = GetLocalisedString(attr.ResourceKey);
                        if (s != null) return s;
                    }
                    // Reached when the property has no GlobalProperty attribute or the resources
                    // have no entry for its key.
                    return basePropertyDescriptor.DisplayName;
                }
            }

            public override string Category
            {
                get
                {
                    // The category follows the same three steps as DisplayName: find the
                    // attribute, look up its key, then fall back to the wrapped category.
                    GlobalCategoryAttribute attr = (GlobalCategoryAttribute)basePropertyDescriptor.Attributes[typeof(GlobalCategoryAttribute)];
                    if (attr != null)
                    {
                        string s = GetLocalisedString(attr.ResourceKey);
                        if (s != null) return s;
                    }
                    return basePropertyDescriptor.Category;
                }
            }

            public override string Description
            {
                get
                {
                    // If the key has no entry, the text falls back to the wrapped descriptor's
                    // Description.
                    GlobalDescriptionAttribute attr = (GlobalDescriptionAttribute)basePropertyDescriptor.Attributes[typeof(GlobalDescriptionAttribute)];
                    if (attr != null)
                    {
                        string s = GetLocalisedString(attr.ResourceKey);
                        if (s != null) return s;
                    }
                    return basePropertyDescriptor.Description;
                }
            }

            public override Type ComponentType
            {
                get { return basePropertyDescriptor.ComponentType; }
            }

            public override bool IsReadOnly
            {
                get { return basePropertyDescriptor.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return basePropertyDescriptor.PropertyType; }
            }

            /// <summary>
            /// The property's own converter is handed on, so the grid parses and formats values
            /// exactly as it would without the wrapper.
            /// </summary>
            public override TypeConverter Converter
            {
                get { return basePropertyDescriptor.Converter; }
            }

            public override bool CanResetValue(object component)
            {
                return basePropertyDescriptor.CanResetValue(component);
            }

            public override object GetValue(object component)
            {
                return basePropertyDescriptor.GetValue(component);
            }

            public override void ResetValue(object component)
            {
                basePropertyDescriptor.ResetValue(component);
            }

            public override void SetValue(object component, object value)
            {
                // Writes go to the wrapped descriptor, which keeps SetValue and the forwarded
                // AddValueChanged/RemoveValueChanged working on the same descriptor's handler
                // list.
                basePropertyDescriptor.SetValue(component, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return basePropertyDescriptor.ShouldSerializeValue(component);
            }

            public override void AddValueChanged(object component, EventHandler handler)
            {
                basePropertyDescriptor.AddValueChanged(component, handler);
            }

            public override void RemoveValueChanged(object component, EventHandler handler)
            {
                basePropertyDescriptor.RemoveValueChanged(component, handler);
            }
        }
    }
}
