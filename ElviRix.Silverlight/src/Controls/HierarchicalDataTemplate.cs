/*
 * Extends DataTemplate with child-level settings for nested items: an item template, an item
 * container style and an items source binding. Each setter also raises a flag, so an explicitly
 * assigned null can be told apart from a value never set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ElviRix.Silverlight.Controls
{
  public class HierarchicalDataTemplate : DataTemplate
  {
      internal bool IsItemTemplateSet
      {
          get; private set;
      }

      private DataTemplate _itemTemplate;

      public DataTemplate ItemTemplate
      {
          get
          {
              return _itemTemplate;
          }
          set
          {
              // The flag is set before storing and is never cleared, so even assigning null counts
              // as set.
              IsItemTemplateSet = true;
              _itemTemplate = value;
          }
      }

      internal bool IsItemContainerStyleSet
      {
          get;
          private set;
      }

      private Style _itemContainerStyle;
      public Style ItemContainerStyle
      {
          get
          {
              return _itemContainerStyle;
          }
          set
          {
              IsItemContainerStyleSet = true;
              _itemContainerStyle = value;
          }
      }

      public Binding ItemsSource { get; set; }



  } 
}
