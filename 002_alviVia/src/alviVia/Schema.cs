/*
 * Converts a schema file into a JxS: a CMStreamingParser fills a JPw, and its label, L and w
 * values and structure tree are copied over. AddStructures walks the tree, turning nodes with
 * children into Jti groups and the rest into JxN segments. AddEntries builds each segment's data
 * and composite entries from definitions looked up in the JPw by ref. The result table goes to
 * every Jwq.w naming call, so its state carries across a whole conversion and across calls on the
 * same instance.
 */
using System;
using System.Collections;

namespace alviVia
{
using System.Threading.Tasks;


/// <exclude/>
internal sealed class Schema : Jqr
{

	private Hashtable result = new Hashtable();

	public Schema()
	{
	}

    public async Task<JxS> ConvertAsync(string XmlFilePath)
	{
        JPw fileMapping = new JPw();
        CMStreamingParser parser = new CMStreamingParser(fileMapping);
        await parser.ParseAsync(XmlFilePath);
        JxS Mapping = new JxS();

        // j() of 1 or 0 picks the label; any other value leaves Y uncalled.
        switch (fileMapping.j())
        {
            case 1:
                Mapping.Y("EFACT");
                break;
            case 0:
                Mapping.Y("X12");
                break;
        }
        Mapping.j(fileMapping.L());
        Mapping.w(fileMapping.w());
        AddStructures(Mapping, fileMapping, fileMapping.n());

        return Mapping;
    }
	
	
	private void AddStructures(Jth driverFormat, JPw fileMapping, Joi cms_list)
	{
		for (int i = 0; i < cms_list.Count; i++)
		{
			CMStructure cms = ((CMStructure)cms_list[i]);
			if (cms.HasChildren())
			{
                Jti group = new Jti();
                group.S(Jwq.w(result, cms.GetRefOrName() + "Loop", true));
				group.g(cms.GetMinOccur());
				group.M(cms.GetMaxOccur());
				AddStructures(group, fileMapping, cms.GetCMStructures());
                driverFormat.H(group);
			}
			else // i.e. segment
			{


				JxN segment = new JxN();
				segment.g(cms.GetMinOccur());
				segment.M(cms.GetMaxOccur());
				segment.lA(cms.GetRefOrName());
                segment.S(Jwq.w(result, cms.GetNodeNameOrRefOrName(), false));
				// The segment definition is found by ref; without one, the segment is added with
				// no entries.
				CMStructure elem = fileMapping.C(cms.GetRef());
				if (elem != null)
				{

                    segment.C(elem.GetInfo());

					this.AddEntries(segment, fileMapping, elem.GetCMStructures());
				}
				driverFormat.H(segment);
			}
		}
	}



	private void AddEntries(JxN segm, JPw fileMapping, Joi structs)
	{
		int dataId = 0; // Set up something to distinguish datas
		for (int i = 0; i < structs.Count; i++)
		{
			CMStructure des    = (CMStructure)structs[i];
            CMStructure content = des;
            // An entry with a ref takes its content from the definition t returns; otherwise the
            // entry is its own content.
            if (!Jwq.j(des.GetRef()))
            {
                content = fileMapping.t(des.GetRef());
            }
            


            Jwu element = null;

            // Each merged repetition is a separate element with its own id: entries A with
            // mergedEntries 1 and B with 3 get ids 1, then 2, 3 and 4.
            for (int j = 0; j < des.GetMergedEntries(); j++)
            {
                if (content.HasChildren())
                {

				element = CreateComposite(des, content, fileMapping, segm.es(), ++dataId);
                }
                else
                {

				element = this.CreateData(des, content, fileMapping, segm.es(), ++dataId);
                }
				element.F(content.GetInfo());
                segm.lK(element);


            }



		}
	}

	private JJr CreateComposite(CMStructure data, CMStructure content, JPw fileMapping, String prefix, int id)
	{
        JJr composite = new JJr();
        // A single entry keeps its node name, ref or name; merged ones are named by Jwq.R from the
        // prefix and id.
        if (data.GetMergedEntries() <= 1)
        {
            composite.V(data.GetNodeNameOrRefOrName());
        }
        else
        {
            composite.V(Jwq.R(prefix, id));
        }

        composite.o(data.GetMinOccur());
        composite.B(data.GetMaxOccur());

		// Composite item ids restart at 1 and use the composite's M() as prefix.
		int dataId = 0;
		Joi structs = content.GetCMStructures();

		for (int i = 0; i < structs.Count; i++)
		{
			CMStructure item = (CMStructure)structs[i];

			CMStructure type = item;
			if (!Jwq.j(item.GetRef()))
			{
				type = fileMapping.t(item.GetRef());
			}

            for (int j = 0; j < item.GetMergedEntries(); j++)
            {
				// A composite item without a ref passes itself as the type to CreateData, as
				// AddEntries does for entries.
				Jtu cell = this.CreateData(item, type, fileMapping, composite.M(), ++dataId);
                composite.w(cell);
            }
		}
		return composite;
	}

	private Jtu CreateData(CMStructure data, CMStructure type, JPw fileMapping, String prefix, int id)
	{
        Jtu element = new Jtu();
        if (data.GetMergedEntries() <= 1)
        {
            element.V(data.GetNodeNameOrRefOrName());
        }
        else
        {
            element.V(Jwq.R(prefix, id));
        }
        // Occurrence limits come from the usage in data, while lengths, data type and code list
        // come from the resolved type.
        element.o(data.GetMinOccur());
        element.B(data.GetMaxOccur());
        element.lW(type.GetMinLength());
        element.lA(type.GetMaxLength());
        element.lQ(this.GetFunction(type.GetDataType()));
        Joi codes = fileMapping.L(type.GetName());
        if (codes != null)
        {
            element.lK(codes);
        }

		return element;
	}

    private int GetFunction(string type)
    {
        // string and unrecognised types give 3, decimal 4, date 5 and time 6.
        type = Jwq.Y(type);
        if (type.Equals("string"))
        {
            return 3;
        }
        else if (type.Equals("decimal"))
        {
            return 4;
        }
        else if (type.Equals("time"))
        {
            return 6;
        }
        else if (type.Equals("date"))
        {
            return 5;
        }
        else return 3;
    }
}
}
