/*
 * Base for adorners that draw exactly one fixed element over the adorned element. The child is
 * registered as both a visual and a logical child, so WPF renders it and includes it in the
 * logical tree. One single-element array backs the child count, the logical enumeration and the
 * index lookup.
 */
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PriveLix.VS
{
    public abstract class AbstractStaticAdorner<T> : Adorner where T : UIElement
    {
        readonly T[] children;

        protected AbstractStaticAdorner(UIElement adornedElement, T child) 
            : base(adornedElement)
        {
            this.children = new[] { child };
            this.AddVisualChild(child);
            this.AddLogicalChild(child);
        }

        protected T Child
        {
            get
            {
                return this.children[0];
            }
        }

        protected override int VisualChildrenCount
        {
            get 
            {
                return this.children.Length;
            }
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                return this.children.GetEnumerator();
            }
        }

        /// <summary>
        /// Only index 0 exists, because VisualChildrenCount is always 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return this.children[index];
        }
    }
}
