/*
 * Steps a touch gesture's recognition passes through, from possible to recognized.
 */
namespace Lunar.Input.Touch
{
    public enum GestureState
    {
		Possible,

		Began,

		FailedOrEnded,
		RecognizedAndStillRecognizing,
		Recognized
	};
}
