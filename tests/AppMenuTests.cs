/*
 * Checks how actions find their targets and how menu items use them. targetForAction walks from
 * the first-responder view through its window, the window controller, the document, the
 * application and finally the app delegate. Menu items built from Windows Forms items send their
 * actions along that chain or to an explicit target, are enabled or disabled by validation, and
 * follow the undo manager's titles.
 */
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class AppMenuTests
	{
		class ChainView : NSView
		{
			public ChainView(NSWindow window) : base(new Panel(), window) { }
			public void viewAction(NSObject sender) { }
			public void shared(NSObject sender) { }
		}

		class ChainController : NSWindowController
		{
			public void controllerAction(NSObject sender) { }
			public void shared(NSObject sender) { }
		}

		/// <summary>
		/// allowed is returned by validateMenuItem; edit registers itself for undo under the action
		/// name "Edit".
		/// </summary>
		class ChainDocument : NSDocument
		{
			public bool allowed = true;
			public int acts;
			public void documentAction(NSObject sender) { }
			public void act(NSObject sender) { acts++; }
			public override bool validateMenuItem(NSMenuItem item) { return allowed; }
			public void edit(NSObject sender)
			{
				undoManager().prepareWithInvocationTarget_Manual(this, new SEL("edit:"), sender);
				undoManager().setActionName("Edit");
			}
		}

		class ChainDelegate : NSObject
		{
			public int fired;
			public void delegateAction(NSObject sender) { }
			public void fire(NSObject sender) { fired++; }
		}

		/// <summary>
		/// Attaching the controller to the document puts the document in the responder chain after
		/// the controller. The window is then shown and activated so it is key.
		/// </summary>
		static NSWindow DocumentWindow(ChainController controller, ChainDocument doc)
		{
			AppHost.Load(controller);
			doc.addWindowController(controller);
			controller.showWindow(null);
			((AppForm)controller.window().winForm).RaiseActivated();
			return controller.window();
		}

		[Fact]
		public void TargetForActionIsTheFirstResponderInTheChain()
		{
			ChainController controller = new ChainController();
			ChainDocument doc = new ChainDocument();
			NSWindow window = DocumentWindow(controller, doc);
			ChainView view = new ChainView(window);
			window.setContentView(new NSView());
			window.contentView().addSubview(view);
			window.makeFirstResponder(view);
			ChainDelegate del = new ChainDelegate();
			NSApplication app = NSApplication.NSApp;
			app.setDelegate(del);
			try
			{
				Assert.Same(view, app.targetForAction(new SEL("viewAction:")));
				// Both the view and the controller answer shared:, and the view wins because it
				// comes first in the chain.
				Assert.Same(view, app.targetForAction(new SEL("shared:")));
				Assert.Same(window, app.targetForAction(new SEL("performClose:")));
				Assert.Same(controller, app.targetForAction(new SEL("controllerAction:")));
				Assert.Same(doc, app.targetForAction(new SEL("documentAction:")));
				Assert.Same(app, app.targetForAction(new SEL("terminate:")));
				Assert.Same(del, app.targetForAction(new SEL("delegateAction:")));
				Assert.Null(app.targetForAction(new SEL("nobody:")));
				// When a target is given, it is returned even though the view also answers the
				// action.
				Assert.Same(del, app.targetForAction(new SEL("viewAction:"), del, null));
			}
			finally { app.setDelegate(null); }
		}

		[Fact]
		public void MenuItemsSendActionsValidateAndFollowTheUndoManager()
		{
			ChainController controller = new ChainController();
			ChainDocument doc = new ChainDocument();
			DocumentWindow(controller, doc);
			ChainDelegate target = new ChainDelegate();
			NSMenu menu = new NSMenu(new MainMenu());
			MenuItem top = menu.winMenu.MenuItems.Add("&Edit");
			menu.RegisterWindowsMenuItem(top);
			MenuItem act = top.MenuItems.Add("Act"), fire = top.MenuItems.Add("Fire"), none = top.MenuItems.Add("None");
			MenuItem undo = top.MenuItems.Add("&Undo"), redo = top.MenuItems.Add("&Redo");
			// Items registered with only an action name go through the responder chain; fire: is
			// given an explicit target.
			NSMenuItem actItem = menu.RegisterWindowsMenuItem(act, "act:"), noneItem = menu.RegisterWindowsMenuItem(none, "nobody:");
			menu.RegisterWindowsMenuItem(fire, target, "fire:");
			menu.RegisterWindowsMenuItem(undo, "undo:");
			menu.RegisterWindowsMenuItem(redo, "redo:");
			controller.setMenu(menu);
			new NSMenu(new MainMenu()).RegisterWindowsMenuItem(new MenuItem("&Undo"), "undo:");
			((AppForm)controller.window().winForm).RaiseActivated();

			// act: reaches the document through the chain, and fire: goes straight to its target,
			// one call each.
			act.PerformClick();
			fire.PerformClick();
			Assert.Equal(1, doc.acts);
			Assert.Equal(1, target.fired);

			// An item whose action no responder handles is disabled. Otherwise the document's
			// validateMenuItem decides, so setting allowed to false disables Act.
			NSApplication.NSApp.ValidateMenuItems();
			Assert.True(actItem.isEnabled());
			Assert.False(noneItem.isEnabled());
			doc.allowed = false;
			NSApplication.NSApp.ValidateMenuItems();
			Assert.False(actItem.isEnabled());

			// After the edit, the undo item's title gains " Edit" and keeps its "&" mnemonic;
			// undoing moves the title and the enabled state over to redo.
			NSApplication.NSApp.ProcessWindowsEvent(doc, new SEL("edit:"), doc);
			Assert.Equal("&Undo Edit", undo.Text);
			Assert.True(undo.Enabled);
			Assert.False(redo.Enabled);
			undo.PerformClick();
			Assert.Equal("&Redo Edit", redo.Text);
			Assert.True(redo.Enabled);
			Assert.False(undo.Enabled);
			Assert.Empty(AppHost.errors);
		}
	}
}
