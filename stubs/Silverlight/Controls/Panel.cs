// Plain stand-in for the Silverlight runtime API: System.Windows.Controls.Panel, Canvas and the
// children collection.
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
    /// <summary>
    /// Keeps its elements in order. An element has one parent: adding one that already has a parent
    /// throws, as Silverlight does; removing clears the parent.
    /// </summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement m_owner;

        internal UIElementCollection(UIElement owner)
        {
            m_owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            adopt(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            adopt(item);
            this[index].ParentElement = null;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].ParentElement = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (UIElement item in this)
            {
                item.ParentElement = null;
            }
            base.ClearItems();
        }

        void adopt(UIElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (item.ParentElement != null)
            {
                throw new InvalidOperationException("Element is already the child of another element.");
            }
            item.ParentElement = m_owner;
        }
    }

    public abstract class Panel : FrameworkElement
    {
        protected Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty ZIndexProperty = new DependencyProperty(0);

        public static void SetZIndex(UIElement element, int value)
        {
            element.SetValue(ZIndexProperty, value);
        }

        public static int GetZIndex(UIElement element)
        {
            return (int)element.GetValue(ZIndexProperty);
        }
    }

    public class UserControl : FrameworkElement
    {
        /// <summary>
        /// Setting this does not make the user control the element's parent, as Silverlight does;
        /// an element that already has a parent is accepted here, where Silverlight throws.
        /// </summary>
        public UIElement Content { get; set; }
    }
}
