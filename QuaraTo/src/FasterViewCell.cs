/*
 * Gives cells two-phase setup: PrepareCell builds the views once through InitializeCell and binds
 * any existing context, and later context changes rebind through SetupCell.
 */
using Xamarin.Forms;

namespace QuaraTo
{
    public abstract class FasterViewCell : ViewCell
    {
        public bool IsInitialized { get; private set; }

        internal object OriginalBindingContext;

        public void PrepareCell()
        {
            InitializeCell();
            if (BindingContext != null)
            {
                SetupCell(false);
            }
            IsInitialized = true;
        }

        protected abstract void InitializeCell();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Rebinding waits for PrepareCell, so SetupCell never runs before InitializeCell has
            // built the views.
            if (IsInitialized)
            {
                SetupCell(true);
            }
        }

        protected abstract void SetupCell(bool isRecycled);
    }
}
