using System;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeLix
{
    /// <summary>
    /// Lazily created singleton that holds the menus and frames read from the menu file, and the
    /// font, sprite batch and pad state that all of them share.
    /// </summary>
    public class MenuManager
    {
        static MenuManager Self;

        public SpriteFont Font;
        public SpriteBatch Sprites;

        // One pad state for every menu, so the press that opens a menu is not seen again by the
        // next one.
        public Utilities.PadState PadState;

        Dictionary<string, Menu> Menus;
        Dictionary<string, Frame> Frames;

        private MenuManager()
        {
            Menus = new Dictionary<string, Menu>();
            Frames = new Dictionary<string, Frame>();
            PadState.Reset();
        }

        public static MenuManager Get()
        {
            if (Self == null)
            {
                Self = new MenuManager();
            }

            return Self;
        }

        public void LoadContent(ContentManager content, GraphicsDevice device)
        {
            Font = content.Load<SpriteFont>("Fonts\\MenuFont");
            Sprites = new SpriteBatch(device);
        }

        /// <summary>
        /// Missing names give null.
        /// </summary>
        public Menu GetMenu(string name)
        {
            Menu menu;
            Menus.TryGetValue(name, out menu);
            return menu;
        }

        public Frame GetFrame(string name)
        {
            Frame frame;
            Frames.TryGetValue(name, out frame);
            return frame;
        }

        /// <summary>
        /// Reads Menu, Item, Action and Frame elements. Items attach to the Menu that came last and
        /// actions to the Item that came last; a menu or frame replaces any earlier one of the
        /// same name.
        /// </summary>
        public void LoadMenus(string filename)
        {
            using System.Xml.XmlTextReader rdr = new System.Xml.XmlTextReader(filename);
            // Turning off the resolver stops the reader from fetching external DTDs or entities.
            rdr.XmlResolver = null;
            Menu menu = null;
            MenuItem item = null;

            while (rdr.Read())
            {
                if (rdr.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (rdr.Name == "Menu")
                    {
                        menu = new Menu();
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Name")
                            {
                                menu.Name = rdr.Value;
                            }
                            ReadPosition(rdr, ref menu.Pos);
                        }

                        Menus[menu.Name] = menu;
                        item = null;
                    }
                    else if (rdr.Name == "Item" && menu != null)
                    {
                        item = new MenuItem();
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Text")
                            {
                                item.Text = rdr.Value;
                            }
                        }

                        menu.Items.Add(item);
                    }
                    else if (rdr.Name == "Action" && item != null)
                    {
                        // An action without data gets an empty string, so the two lists stay
                        // parallel.
                        string action = "";
                        string data = "";
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Name")
                            {
                                action = rdr.Value;
                            }
                            else if (rdr.Name == "Data")
                            {
                                data = rdr.Value;
                            }
                        }

                        item.Actions.Add(action);
                        item.Datas.Add(data);
                    }
                    else if (rdr.Name == "Frame")
                    {
                        Frame frame = new Frame();
                        string name = "";
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Name")
                            {
                                name = rdr.Value;
                            }
                            ReadPosition(rdr, ref frame.Pos);
                        }

                        Frames[name] = frame;
                    }
                }
            }
        }

        static void ReadPosition(System.Xml.XmlTextReader rdr, ref Vector2 pos)
        {
            if (rdr.Name == "X")
            {
                pos.X = Convert.ToSingle(rdr.Value, CultureInfo.InvariantCulture);
            }
            else if (rdr.Name == "Y")
            {
                pos.Y = Convert.ToSingle(rdr.Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
