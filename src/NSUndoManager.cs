using System;
using System.Collections;
using System.Diagnostics;

namespace NextStep
{
    #region /* NSUndoManager */

    public class NSUndoManager : NSObject
    {
        ActionInfoGroup currentGroup;

        public NSUndoManager()
        {
            NSApplication.NSApp.RegisterUndoManager(this);
            currentGroup = new ActionInfoGroup();
        }

        #region /* LIFO Stacks to track undo/redo actions */

        Stack stkActionListUndo = new Stack();
        Stack stkActionListRedo = new Stack();

        #endregion

        #region /* BOOL flags */

        bool bRedoPerformed = false;
        bool bUndoPerformed = false;
        bool bUndoStarted = false;
        bool bRedoStarted = false;

        bool bFirstStart = true;
        #endregion


        public void startOfRunLoop()
        {
            if (!bFirstStart)
            {
                // At the start of a main RunLoop, create a new ActionInfo GROUP that'll reference the subsequent actions
                if (NSApplication.NSApp.MainRunLoopEventStackCount() == 1)
                    currentGroup = new ActionInfoGroup();
            }
            else
                bFirstStart = false;
        }

        /// <summary>
        /// Close the undo grouping at the specified run loop pass
        /// </summary>
        public void endUndoGrouping()
        {
            NSNotificationCenter.defaultCenter().postNotificationName(
                Constants_NS.NSUndoManagerWillCloseUndoGroupNotification, this);
            NSApplication.NSApp.UpdateUndoRedoTitle(this);
        }

        public void endOfRunLoop()
        {
            if (NSApplication.NSApp.MainRunLoopEventStackCount() == 1)
            {
                // At the end of a main RunLoop, push the current ActionInfo GROUP onto our stack
                if (currentGroup != null)
                {
                    currentGroup.isComplete = true;
                    if (currentGroup.Count > 0)
                    {
                        stkActionListUndo.Push(currentGroup);
                        endUndoGrouping();
                    }
                }
                currentGroup = null;
            }
        }

        public void undo()
        {
            NSNotificationCenter.defaultCenter().postNotificationName(
                Constants_NS.NSUndoManagerDidUndoChangeNotification, this);
            if (stkActionListUndo.Count > 0)
            {
                ActionInfoGroup infoGroup = (ActionInfoGroup)stkActionListUndo.Pop();
                if (infoGroup.Count > 0)
                {
                    bUndoStarted = true;
                    for (int i = (infoGroup.Count - 1); i >= 0; i--)
                    {
                        ActionInfo actionInfo = infoGroup.pop();
                        bUndoPerformed = true;
                        actionInfo.methodSignature.performSelectorWithParams
                            (actionInfo.target, actionInfo.paramList);
                        bUndoPerformed = false;
                    }
                }

                if (bUndoStarted)
                    return;

                ((ActionInfoGroup)stkActionListRedo.Peek()).setActionName(infoGroup.getActionName());
            }

            // Update our menu to disable Undo or Redo if necessary
            NSApplication.NSApp.UpdateUndoRedoTitle(this);
        }

        public void redo()
        {
            NSNotificationCenter.defaultCenter().postNotificationName(
                Constants_NS.NSUndoManagerDidRedoChangeNotification, this);
            if (stkActionListRedo.Count > 0)
            {
                ActionInfoGroup infoGroup = (ActionInfoGroup)stkActionListRedo.Pop();
                if (infoGroup.Count > 0)
                {
                    bRedoStarted = true;
                    for (int i = (infoGroup.Count - 1); i >= 0; i--)
                    {
                        ActionInfo actionInfo = infoGroup.pop();
                        bRedoPerformed = true;
                        actionInfo.methodSignature.performSelectorWithParams(actionInfo.target, actionInfo.paramList);
                        bRedoPerformed = false;
                    }
                }
                else
                    throw new Exception("this redo ActionInfoGroup is empty");

                if (bRedoStarted)
                    return;

                ((ActionInfoGroup)stkActionListUndo.Peek()).setActionName(infoGroup.getActionName());
            }

            // Update our menu to disable Undo or Redo if necessary
            NSApplication.NSApp.UpdateUndoRedoTitle(this);
        }

        private void CreateNewRedoGroup()
        {
            ActionInfoGroup infoGroup = new ActionInfoGroup();
            infoGroup.isComplete = true;
            stkActionListRedo.Push(infoGroup);
        }

        private void CreateNewUndoGroup()
        {
            ActionInfoGroup infoGroup = new ActionInfoGroup();
            infoGroup.isComplete = true;
            stkActionListUndo.Push(infoGroup);
        }

        public void prepareWithInvocationTarget_Manual(NSObject target, SEL methodSignature, params object [] paramList)
        {
            ActionInfo actionInfo = new ActionInfo();
            actionInfo.target = target;
            actionInfo.methodSignature = methodSignature;
            actionInfo.paramList = paramList;

            if (bRedoPerformed)
            {
                // as we are performing the redo's, add them to the undo stack...
                if (bRedoStarted)
                {
                    // this is the first action we are performing, thus we need a new group to track our actions together.
                    CreateNewUndoGroup();
                    bRedoStarted = false;
                }
                ((ActionInfoGroup)stkActionListUndo.Peek()).push(actionInfo);
            }
            else if (bUndoPerformed)
            {
                // as we are performing the undo's, add them to the redo stack...
                if (bUndoStarted)
                {
                    // this is the first action we are performing, thus we need a new group to track our actions together.
                    CreateNewRedoGroup();
                    bUndoStarted = false;
                }
                ((ActionInfoGroup)stkActionListRedo.Peek()).push(actionInfo);
            }
            else
            {
                if (currentGroup != null)
                    currentGroup.push(actionInfo);

                // Whenever a new ActionInfo is added (if we are not performing redo's) 
                // we must clear out the old ones if they exist
                if (stkActionListRedo.Count > 0)
                {
                    // now clear out the main redo stack
                    stkActionListRedo.Clear();
                }
            }
        }

        public NSObject prepareWithInvocationTarget(NSObject target, params object [] paramList)
        {
            StackTrace trace = new StackTrace();
            StackFrame sf = trace.GetFrame(1);
            SEL selector = new SEL(sf.GetMethod());
            prepareWithInvocationTarget_Manual(target, selector, paramList);
            return target;
        }

        // this is used primarily to create a group of operations which will be the undo/redo operations
        // the more trivial calls will be added to this, eg setRepresentedObject.
        public void dummy()
        {
            prepareWithInvocationTarget_Manual(this, new SEL("dummy"), null);
        }

        public void removeAllActions()
        {
            // first remove all the ActionInfo fromt he stacks
            stkActionListUndo.Clear();
            stkActionListRedo.Clear();

            if (currentGroup != null)
                currentGroup.clear();
 
            // then reset our trackers
            this.bRedoPerformed = false;
            this.bUndoPerformed = false;
            this.bUndoStarted = false;
            this.bRedoStarted = false;
            // Update our menu to disable Undo or Redo if necessary
            NSApplication.NSApp.UpdateUndoRedoTitle(this);
        }

        public void setActionName(NSString actionName)
        {
            if (bRedoPerformed)
            {
                if (stkActionListUndo.Count == 0)
                    CreateNewUndoGroup();

                ActionInfoGroup group = (ActionInfoGroup)stkActionListUndo.Peek();
                group.setActionName(actionName.winString);
           }
            else if (bUndoPerformed)
            {
                if (stkActionListRedo.Count == 0)
                    CreateNewRedoGroup();

                ActionInfoGroup group = (ActionInfoGroup)stkActionListRedo.Peek();
                group.setActionName(actionName.winString);
            }
            else if (this.currentGroup != null)
            {
                if (this.currentGroup.Count == 0)
                    dummy(); // add one to get things going
                
                this.currentGroup.setActionName(actionName.winString);
            }

        }

        public NSString undoMenuItemTitle()
        {
            if (stkActionListUndo.Count > 0)
                return ns("&Undo " + ((ActionInfoGroup)stkActionListUndo.Peek()).getActionName());
            else
                return ns("&Undo");
        }

        public NSString redoMenuItemTitle()
        {
            if (stkActionListRedo.Count > 0)
                return ("&Redo " + ((ActionInfoGroup)stkActionListRedo.Peek()).getActionName());
            else
                return ns("&Redo");

        }

        public virtual bool canRedo()
        {
            // broadcast this notification to allow the client to do a final checkpoint
            NSNotificationCenter.defaultCenter().postNotificationName(
                Constants_NS.NSUndoManagerCheckpointNotification, this);

            if (stkActionListRedo.Count > 0)
                return true;
            else
                return false;
        }

        public virtual bool canUndo()
        {
            if (stkActionListUndo.Count > 0)
                return true;
            else
                return false;
        }
    }

    #endregion

    #region /* ActionInfo */

    class ActionInfo
    {
        public NSObject target;
        public SEL methodSignature;
        public object[] paramList;
    }

    #endregion

    #region /* ActionInfoGroup */

    class ActionInfoGroup
    {
        Stack _actionInfoGroupList = new Stack();
        string _actionName = "";
        bool _isComplete = false;

        public bool isComplete
        {
            get
            {
                return _isComplete;
            }
            set
            {
                _isComplete = value;
            }
        }

        public void push(ActionInfo actionInfo)
        {
            _actionInfoGroupList.Push(actionInfo);
        }

        public void clear()
        {
           _actionInfoGroupList.Clear();
        }

        public int Count
        {
            get
            {
                return _actionInfoGroupList.Count;
            }
        }

        public ActionInfo pop()
        {
            return (ActionInfo)_actionInfoGroupList.Pop();
        }

        public string getActionName()
        {
            return _actionName;
        }

        public void setActionName(string actionName)
        {
            _actionName = actionName;
        }
    }

    #endregion
}
