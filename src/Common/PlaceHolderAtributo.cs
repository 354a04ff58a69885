/*
 * Attribute that, when MVC builds metadata for the property it decorates, stores the given text
 * under the "placeholder" key of AdditionalValues for views to read.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Common
{
    public class PlaceHolderAtributo : System.Attribute, IMetadataAware
    {

        private readonly string _placeholder;

        public PlaceHolderAtributo(string placeholder)
        {
            this._placeholder = placeholder;
        }

        public void OnMetadataCreated(ModelMetadata metadata)
        {
            metadata.AdditionalValues["placeholder"] = this._placeholder;
        }
    }
}
