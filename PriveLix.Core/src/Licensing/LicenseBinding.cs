/*
 * Names three license bindings: User, Seat and Site, numbered zero to two.
 */
namespace PriveLix.Core.Licensing {
    public enum LicenseBinding {
        User,
        Seat,
        Site
    }
}
