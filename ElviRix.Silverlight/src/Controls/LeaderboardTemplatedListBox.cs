/*
 * A list box for leaderboard rows that picks each row's template from its item's rank data and
 * records where the current user's own row sits. It also grabs four named content parts from its
 * control template and re-raises scroll changes as a public event. Templates are chosen per
 * container as items are prepared, so the self-row fields are filled only after that row's
 * container has been prepared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ElviRix.Silverlight.Controls
{
    [TemplatePart(Name = FirstItem, Type = typeof(ContentControl))]
    [TemplatePart(Name = SecondItem, Type = typeof(ContentControl))]
    [TemplatePart(Name = ThirdItem, Type = typeof(ContentControl))]
    [TemplatePart(Name = PinnedItem, Type = typeof(ContentControl))]
    [TemplateVisualState(Name = Default, GroupName = GroupState)]
    [TemplateVisualState(Name = Down, GroupName = GroupState)]
    [TemplateVisualState(Name = RaiseOrDrop, GroupName = GroupState)]
    [TemplateVisualState(Name = Up, GroupName = GroupState)]
    public class LeaderboardTemplatedListBox : DynamicLoadTemplatedListBox
    {
        /// <summary>
        /// Template part names looked up in OnApplyTemplate; a control template must use these
        /// exact strings for the matching part fields to be non-null.
        /// </summary>
        private const string FirstItem = "PART_First";
        private const string SecondItem = "PART_Sencond";
        private const string ThirdItem = "PART_Third";
        private const string PinnedItem = "PART_PinnedItem";
        /// <summary>
        /// Names of the RaiseState visual state group and its four states, advertised through the
        /// class attributes.
        /// </summary>
        private const string GroupState = "RaiseState";
        private const string Default = "Default";
        private const string Down = "Down";
        private const string RaiseOrDrop = "RaiseOrDrop";
        private const string Up = "Up";

        /// <summary>
        /// Self-row tracking written by PrepareContainerForItemOverride; _SelfLoaded stays false
        /// and _SelfIndex stays -1 until the user's own row is prepared.
        /// </summary>
        public bool _SelfLoaded;
        public int _SelfIndex = -1;
        public double _SelfVerticalOffset;

        private ContentControl _FirstItem;
        private ContentControl _SecondItem;
        private ContentControl _ThirdItem;
        private ContentControl _PinnedItem;

        
        /// <summary>
        /// Template for any row holding a first, second or third rank entry.
        /// </summary>
        public static readonly DependencyProperty TopThreeTemplateProperty = DependencyProperty.Register("TopThreeTemplate", typeof(DataTemplate),
typeof(LeaderboardTemplatedListBox), new PropertyMetadata( default(DataTemplate)));

        /// <summary>
        /// Template for rows with no rank entries at all.
        /// </summary>
        public static readonly DependencyProperty NullTemplateProperty = DependencyProperty.Register("NullTemplate", typeof(DataTemplate),
typeof(LeaderboardTemplatedListBox), new PropertyMetadata(default(DataTemplate)));

        /// <summary>
        /// Template for the row whose NormalRank has IsMyScore set.
        /// </summary>
        public static readonly DependencyProperty SelfTemplateProperty = DependencyProperty.Register("SelfTemplate", typeof(DataTemplate),
typeof(LeaderboardTemplatedListBox), new PropertyMetadata(default(DataTemplate)));
        
        public LeaderboardTemplatedListBox()
        {
        }

        public DataTemplate TopThreeTemplate
        {
            get { return (DataTemplate)GetValue(TopThreeTemplateProperty); }
            set { SetValue(TopThreeTemplateProperty, value); }
        }

        public DataTemplate NullTemplate
        {
            get { return (DataTemplate)GetValue(NullTemplateProperty); }
            set { SetValue(NullTemplateProperty, value); }
        }

        public DataTemplate SelfTemplate
        {
            get { return (DataTemplate)GetValue(SelfTemplateProperty); }
            set { SetValue(SelfTemplateProperty, value); }
        }

        /// <summary>
        /// Exposes the base class's ScrollViewer to other types in the assembly.
        /// </summary>
        internal ScrollViewer ScrollViewerInternal
        {
            get { return this.ScrollViewer; }
        }

        /// <summary>
        /// Branches are checked in order, so top-three data wins: an item with FirstRank set and a
        /// NormalRank marked IsMyScore gets TopThreeTemplate and is not recorded as the self row.
        /// </summary>
        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            

            var listBoxItem = (ListBoxItem)element;
            // A null item gives null here, and the container keeps whatever the base call gave it.
            var leaderBoardItem = (LeaderboardItem)item;

            if (leaderBoardItem != null)
            {
                if (leaderBoardItem.FirstRank != null || leaderBoardItem.SecondRank != null || leaderBoardItem.ThirdRank != null)
                {
                    listBoxItem.ContentTemplate = TopThreeTemplate;
                }
                else if (leaderBoardItem.NormalRank != null && leaderBoardItem.NormalRank.IsMyScore)
                {
                    listBoxItem.ContentTemplate = SelfTemplate;
                    _SelfLoaded = true;
                    // IndexOf gives the row's position in the item collection, for example 7 for
                    // the eighth item, and the same number is stored as the vertical offset.
                    _SelfIndex = this.Items.IndexOf(item);
                    _SelfVerticalOffset = this._SelfIndex;
                }
                else if (leaderBoardItem.NormalRank == null && leaderBoardItem.FirstRank == null && leaderBoardItem.SecondRank == null && leaderBoardItem.ThirdRank == null)
                {
                    listBoxItem.ContentTemplate = NullTemplate;
                }
                else
                {
                    // Reached only when NormalRank is set but is not the user's own score.
                    listBoxItem.ContentTemplate = this.ItemTemplate;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as casts leave a field null when its part is missing from the template or is not
            // a ContentControl.
            _FirstItem = GetTemplateChild(FirstItem) as ContentControl;
            _SecondItem = GetTemplateChild(SecondItem) as ContentControl;
            _ThirdItem = GetTemplateChild(ThirdItem) as ContentControl;
            _PinnedItem = GetTemplateChild(PinnedItem) as ContentControl;
        }

        public double ViewportHeight
        {
            get
            {
                // Returns 0 while no ScrollViewer is available.
                if (this.ScrollViewer != null)
                    return this.ScrollViewer.ViewportHeight;
                return 0;
            }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ScrollValueChanged;
        


        protected override void OnScrollValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Base handling runs first; subscribers then get the same event args, with this list
            // box as the sender.
            base.OnScrollValueChanged(sender, e);
            if (ScrollValueChanged != null)
                this.ScrollValueChanged(this, e);
        }
    }
}
