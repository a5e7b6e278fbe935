/// <summary>
/// Plain record of a carousel image with its target, position and correctness flag.
/// </summary>
public class GameCarouselItem
{
	public string Image;
	public int Target;
	public int Position;
	public bool Correct;
}
