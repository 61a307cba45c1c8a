using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Events of the JSON parser (Ct) for its owner: document start and end, element start and end
	/// (an object member, an array item with an empty name, the root "json"), the text of a value,
	/// the whitespace between tokens and errors. Text fed asynchronously raises the Task forms.
	/// </summary>
	internal interface oq
	{
		void KG();
		void Km(string name);
		void KI(string text);
		Task Ky(string text);
		void Ke(string name);
		Task Kl(string name);
		void KN(string text);
		void Kr();
		Task Kx();
		void FireError(int code, string message);
	}
}
