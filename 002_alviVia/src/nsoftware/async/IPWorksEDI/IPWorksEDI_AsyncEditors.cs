/*
 * Declares twelve internal subclasses of nsoftware.IPWorksEDI.AboutTypeEditor, each with no
 * members, so every one inherits all editing behavior unchanged and only adds a distinct type
 * name.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace nsoftware.async.IPWorksEDI
{
	/// <summary>
	/// Vdawriter.About names this class by its full type-name string in an Editor attribute, so
	/// renaming it or moving it to another namespace breaks that lookup.
	/// </summary>
	internal class AboutVdawriterTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutVdareaderTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutVdatranslatorTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutX12readerformTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutX12readerTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutEdifactreaderTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutEdifactreaderformTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutEdifactwriterTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutX12writerTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutVdareaderformTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutEdifactformatterTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}

	internal class AboutEdifactparserTypeEditor : nsoftware.IPWorksEDI.AboutTypeEditor
	{
	}
}
