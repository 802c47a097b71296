/// <summary>
/// Holds one method, Prime, whose body is empty.
/// </summary>
public class PrimeStatsCalls
{
	public void Prime() {
	}
}
