/*
 * Declares the callback signature that receives a finished diff window controller.
 */
namespace PriveLix.Core
{
    public delegate void DiffControllerFinishedDelegate(DiffWindowController controller);
}
