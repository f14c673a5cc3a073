using System.Collections.Generic;
using System.Drawing;

using TestApp.editor.DCEL;
using TestApp.editor.ExportedData;
using TestApp.simpleFramework;

namespace TestApp.editor.SecretComputation
{
    public class SecretFinder
    {
        DCEL_Model[] models;

        public SecretFinder(DCEL_Model[] geomEditors)
        {
            models = geomEditors;
        }

        /// <summary>
        /// Exports a sanitized copy of each model, as the editor does every frame, and makes one
        /// secret of each secret area. The given models keep their geometry.
        /// </summary>
        public List<Secret> GetListOfTriangles()
        {
            // The model draws debug marks while it exports, so it gets a renderer of its own.
            SimpleRenderer rend = new SimpleRenderer();
            rend.Clear(Graphics.FromImage(new Bitmap(1, 1)));

            List<Secret> result = new List<Secret>();
            for (int i = 0; i < models.Length; i++)
            {
                DCEL_Model copy = new DCEL_Model();
                copy.AddModelFromRecord(models[i].RecordFullModel());
                copy.SanitizeModel(rend, false);
                ExportedGeometry geom = copy.GenerateExportedGeometry(rend);

                for (int j = 0; j < geom.secretAreaList.Count; j++)
                {
                    result.Add(new Secret(geom, geom.secretAreaList[j]));
                }
            }
            return result;
        }
    }
}
