// Stand-in for the native file dialogs (Crosstales.FB): each dialog is a prompt on the console that
// reads one line, the path; an empty line, or the end of the input, cancels and gives "".
using System;

namespace Crosstales.FB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string name, params string[] extensions)
        {
            Name = name;
            Extensions = extensions;
        }
    }

    public static class FileBrowser
    {
        static string ask(string prompt)
        {
            Console.WriteLine(prompt);
            return Console.ReadLine() ?? "";
        }

        public static string SaveFile(string defaultName, string extension)
        {
            return ask("Save file (" + defaultName + "." + extension + "), path:");
        }

        public static string OpenSingleFile(string title, string directory, params ExtensionFilter[] extensions)
        {
            string types = "";
            foreach (ExtensionFilter f in extensions)
                types += f.Name + " (" + string.Join(", ", f.Extensions) + ") ";
            return ask(title + ", " + types + "path:");
        }
    }
}
