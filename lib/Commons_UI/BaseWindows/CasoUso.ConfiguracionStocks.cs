using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Raises the change of the property read by the lambda (() => Prop).</summary>
        public void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> property) => RaisePropertyChanged(FirstMember(property.Body));

        protected static List<Calidad> SKUFilterCalidadesHabilitadas => PrincipalBase.SKUFilterCalidadesHabilitadas;
        protected static List<UnidadGestion> SKUFilterUnidadesGestionAll => PrincipalBase.SKUFilterUnidadesGestionAll;
        protected static List<UnidadGestion> SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias => PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias;
    }
}
