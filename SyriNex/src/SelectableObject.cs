/*
 * Wraps a value of type T with a selection flag for binding in combo and list boxes, and raises
 * PropertyChanged so bound controls refresh.
 */
using System;
using System.ComponentModel;
using SyriNex.Utils;
using CA.Framework;
using CA.Framework.Logging;
using System.Windows;

namespace SyriNex
{
    //A class to create a "selectable" marker over a regular object for UI Combo and list boxes
    public class SelectableObject<T> : INotifyPropertyChanged
    {
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                NotifyPropertyChanged("IsSelected");
                // ShowSelected has no setter and is the negation of IsSelected, so its change must
                // be announced here.
                NotifyPropertyChanged("ShowSelected");
            }
        }
        private bool _IsSelected = false;
        public bool ShowSelected
        {
            get { return !_IsSelected; }
        }

        public T ObjectData
        {
            get;
            set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        
        public SelectableObject(T objectData) { ObjectData = objectData; }
        /// <summary>
        /// No handlers are attached during construction, so this IsSelected assignment raises
        /// nothing.
        /// </summary>
        public SelectableObject(T objectData, bool isSelected) { IsSelected = isSelected; ObjectData = objectData; }
    }
}
