/*
 * Three static routed commands, one instance each, so every binding and invoker refers to the same
 * object.
 */
using System.Windows.Input;

namespace PriveLix.VS
{
    public class PendingChangesViewCommands
    {
        public static readonly RoutedCommand PrimaryAction = new RoutedCommand();
        public static readonly RoutedCommand SecondaryAction = new RoutedCommand();
        public static readonly RoutedCommand GoToParent = new RoutedCommand();
    }
}
