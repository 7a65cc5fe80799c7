/*
 * Defines the two animation kinds, scale and rotate, as named values.
 */
namespace zalsafen {
    public enum AnimateType {
        Scale, Rotate
    }
}
