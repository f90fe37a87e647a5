using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FdtCore.Properties;

namespace FdtCore.Commands.Templates
{
    /// <summary>
    /// A menu entry of a template, with its entries below it. Captions are resource keys.
    /// </summary>
    public class CommandTemplate
    {
        public string Caption { get; set; }

        public string ToolTip { get; set; }

        public List<CommandTemplate> Items { get; } = new List<CommandTemplate>();
    }

    /// <summary>
    /// An entry of the standard menu, for the DTM functions of one standard application.
    /// </summary>
    public class StandardMenuTemplate : CommandTemplate
    {
        public string AppId { get; set; }
    }

    /// <summary>
    /// Reads the device menus from the DTMMenuTemplate resource: the standard menu and the entry
    /// for the other DTM functions.
    /// </summary>
    public static class Loader
    {
        public static CommandTemplate StandardMenuTemplate { get; private set; }

        public static CommandTemplate DtmFunctionsTemplate { get; private set; }

        public static void Load()
        {
            XElement root = XElement.Parse(Resources.DTMMenuTemplate);
            StandardMenuTemplate = Read(root.Element("StandardMenu"));
            DtmFunctionsTemplate = Read(root.Element("DtmFunctions"));
        }

        private static CommandTemplate Read(XElement menu)
        {
            var template = new CommandTemplate { Caption = (string)menu.Attribute("Caption"), ToolTip = (string)menu.Attribute("ToolTip") ?? string.Empty };
            template.Items.AddRange(menu.Elements("Item").Select(item => new Templates.StandardMenuTemplate
            {
                AppId = (string)item.Attribute("AppId"),
                Caption = (string)item.Attribute("Caption"),
                ToolTip = (string)item.Attribute("ToolTip") ?? string.Empty,
            }));
            return template;
        }
    }
}
