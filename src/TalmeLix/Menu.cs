using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace TalmeLix
{
    /// <summary>
    /// One entry of a menu. Actions and Datas are parallel lists: each action reads the data at
    /// the same index.
    /// </summary>
    public class MenuItem
    {
        public string Text = "";
        public List<string> Actions = new List<string>();
        public List<string> Datas = new List<string>();
    }

    /// <summary>
    /// A text drawn at a fixed place; its owner may rewrite DisplayText every frame.
    /// </summary>
    public class Frame
    {
        public Vector2 Pos;
        public string DisplayText = "";

        public void Draw(GameTime time)
        {
            MenuManager.Get().Sprites.Begin();
            MenuManager.Get().Sprites.DrawString(MenuManager.Get().Font, DisplayText, Pos, Color.White);
            MenuManager.Get().Sprites.End();
        }
    }

    /// <summary>
    /// A list of items with a cursor. While SubMenu is set, it takes the input and is drawn over
    /// this menu.
    /// </summary>
    public class Menu
    {
        public const float LineHeight = 32;

        public string Name = "";
        public Vector2 Pos;
        public List<MenuItem> Items = new List<MenuItem>();
        public int Cursor;

        public Menu PreviousMenu;
        public Menu SubMenu;

        /// <summary>
        /// Puts the cursor on the first item. The shared pad state is reset too, so a button still
        /// held from the last menu is not taken as a new press.
        /// </summary>
        public void Reset()
        {
            Cursor = 0;
            MenuManager.Get().PadState.Reset();
        }

        /// <summary>
        /// Returns the item under the cursor on the frame A is newly pressed, else null. The cursor
        /// wraps around at both ends.
        /// </summary>
        public MenuItem Update(GameTime time)
        {
            if (SubMenu != null)
            {
                return SubMenu.Update(time);
            }

            bool left, right, up, down;
            Utilities.CheckDirections(0, out left, out right, out up, out down, ref MenuManager.Get().PadState);
            if (up)
            {
                Cursor = (Cursor + Items.Count - 1) % Items.Count;
            }
            if (down)
            {
                Cursor = (Cursor + 1) % Items.Count;
            }

            bool a, b, x, y;
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref MenuManager.Get().PadState);
            if (a)
            {
                return Items[Cursor];
            }
            return null;
        }

        public void Draw(GameTime time)
        {
            MenuManager.Get().Sprites.Begin();
            Vector2 pos = Pos;
            for (int i = 0; i < Items.Count; ++i)
            {
                Color color = (i == Cursor ? Color.Yellow : Color.White);
                MenuManager.Get().Sprites.DrawString(MenuManager.Get().Font, Items[i].Text, pos, color);
                pos.Y += LineHeight;
            }
            MenuManager.Get().Sprites.End();

            if (SubMenu != null)
            {
                SubMenu.Draw(time);
            }
        }
    }
}
