/*
 * Keeps a registry of notification observers and calls them synchronously when a notification is
 * posted. addObserver wraps the callback, name and optional sender filter in an Observer. It
 * appends that Observer to the NotificationType list stored in a Hashtable under the name's
 * winString. postNotificationName looks up that list, builds one NSNotification and calls each
 * matching callback in the order the observers were added. removeObserver walks every list and
 * drops entries for the given observer that pass its name and sender filter.
 */
using System.Collections;

namespace NextStep
{
    /// <summary>
    /// A notification center stores transient objects called Notification. 
    /// Notifications are sent synchronously (see NSNotificationCenter).
    /// When you post a notification, the notification center dispatches these messages synchronously.
    /// </summary>
    public class NSNotificationCenter : NSObject
    {
        /// <summary>
        /// Created on the first defaultCenter call and returned by every later call, so all callers
        /// share one registry.
        /// </summary>
        private static NSNotificationCenter _defaultCenter;

        public static NSNotificationCenter defaultCenter()
        {
            if (_defaultCenter == null) _defaultCenter = new NSNotificationCenter();
            return _defaultCenter;
        }

        public void removeObserver(NSObject observer)
        {
            foreach (DictionaryEntry kvp in _list)
            {
                NotificationType NT = (NotificationType)kvp.Value;
                NT.RemoveObserver(observer, null, null);
            }
        }

        /// <summary>
        /// The filter is passed to the list of every registered name, so matching entries are
        /// searched under all names, not only one.
        /// </summary>
        public void removeObserver(NSObject observer, NSString name, NSObject anObject)
        {
            foreach (DictionaryEntry kvp in _list)
            {
                NotificationType NT = (NotificationType)kvp.Value;
                NT.RemoveObserver(observer, (string)name, anObject);
            }
        }

        public void postNotificationName(NSString name, NSObject anObject)
        {
            postNotificationName(name, anObject, null);
        }

        public void postNotificationName(NSString name, NSObject anObject, NSDictionary userInfo)
        {
            // name must not be null, because its winString is read before the lookup. The
            // notification object is built even when nobody observes the name.
            NSNotification notification = new NSNotification(name.winString, anObject, userInfo);
            
            NotificationType NT = (NotificationType)_list[name.winString];
            if (NT != null)
            {
                // The list is copied first so that a callback which adds or removes observers does
                // not change the collection being enumerated. Such a change would make the foreach
                // throw.
                ArrayList observers = new ArrayList(NT.observers);
                foreach (Observer observer in observers)
                {
                    // An observer registered with a null anObject receives posts from every
                    // sender. Otherwise it fires only when its anObject == the poster: if it is
                    // registered for sender A, a post from sender B is skipped.
                    if (observer.anObject == null || observer.anObject == anObject)
                        observer.selector(notification);
                }
            }
        }

        public void addObserver(NSObject observer, NextStep.Definitions.NotificationEvent selector, NSString name, NSObject anObject)
        {
            Observer obs = new Observer();
            obs.observer = observer;
            obs.selector = selector;
            obs.name = name.winString;
            obs.anObject = anObject;

            // Hashtable returns null for a missing key, so the first registration for a name
            // creates its list.
            NotificationType NT = (NotificationType)_list[name.winString];

            if (NT==null)
            {
                NT = new NotificationType();
                _list.Add(name.winString, NT);
            }

            // There is no duplicate check: registering the same observer twice appends two
            // entries, and it is called twice per post.
            NT.AddObserver(obs);

        }


        /// <summary>
        /// Maps a notification name's winString to the NotificationType holding its observers.
        /// </summary>
        private Hashtable _list = new Hashtable();

        private class Observer
        {
            public NSObject observer;
            public NextStep.Definitions.NotificationEvent selector;
            public string name;
            public NSObject anObject;
        }

        private class NotificationType
        {
            public ArrayList observers
            {
                get { return _list; }
            }

            public void AddObserver(Observer observer)
            {
                _list.Add(observer);
            }

            public void RemoveObserver(NSObject observingClass, string name, NSObject sender)
            {
                // Walks backwards so that removing an entry does not shift entries not yet
                // visited.
                for (int ind = _list.Count - 1; ind >= 0; ind--)
                {
                    Observer observer = (Observer)_list[ind];

                    if (observer.observer == observingClass)
                    {
                        // A null name or sender acts as a wildcard. (o, null, null) removes every
                        // entry of o, and (o, name, null) removes those with that name. (o, null,
                        // s) removes those with sender s, and (o, name, s) removes only entries
                        // matching both.
                        if (name == null && sender == null)
                            _list.Remove(observer);
                        else if (name == observer.name && sender == null)
                            _list.Remove(observer);
                        else if (name == null && sender == observer.anObject)
                            _list.Remove(observer);
                        else if (name == observer.name && observer.anObject == sender)
                            _list.Remove(observer);
                    }
                }
            }

            private ArrayList _list = new ArrayList();
        }
    }
}
