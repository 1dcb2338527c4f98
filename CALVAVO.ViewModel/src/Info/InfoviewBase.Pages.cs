// Out of the build (Compile Remove): these two helpers rest on stored reference placements
// (GridPlacement, Owner.ReferenceLocations, Page.HasReferenceEntry / HasElementEntry) that the
// model does not have (FunctionalPageVM computes a page's references), and nothing calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Model;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property;
using CALVAVO.ViewModel.Functional;

namespace CALVAVO.ViewModel.Info
{
    public abstract partial class InfoviewBase<TModel>
    {
        /// <summary>
        /// Moves the element to newPage, preferring a cell already reserved for a reference to its
        /// primary output, and keeps references consistent on both pages.
        /// </summary>
        protected static void UpdateFunctionalPage(Project project, CALVAVO.Model.Element.Base element, CALVAVO.Model.Functional.Page newPage)
        {
            GridPlacement oldGridPlacement = element.Properties.MasterLocation.Value;
            Model.Functional.Page oldPage = element.Properties.MasterLocation.Value.Page;

            GridPlacement newPlacement = null;
            bool hasIncomingConnections = false;
            // True when some connection whose input sits on the old page is driven by this
            // element, so a reference must stay behind at the old spot.
            bool hasOutgoingConnections = newPage.Project.FunctionalConnections
                .Where(fc => fc.Input.Owner.MasterLocation.Value.Page == oldPage)
                .Where(fc => fc.Output.Owner.Parent == element).Any();

            int reservedRow;
            int reservedCol;
            // A reserved reference cell means the new page already consumes this output; the
            // element takes that cell and the reference there is dropped.
            if (newPage.HasReferenceEntry(element.Properties.OutputNodePrimary, out reservedRow, out reservedCol))
            {
                hasIncomingConnections = true;

                newPlacement = new GridPlacement(newPage, reservedRow, reservedCol);
            }
            else
            {
                // Search order is the old column first, then column 0 only for one-row elements,
                // then the inner columns 1 to COLUMNS-2. With 10 columns and old column 4 that is
                // 4, (0), 1..8, so 4 is tried twice.
                List<int> columnSearchOrder = new List<int>();
                columnSearchOrder.Add(oldGridPlacement.Column);
                if (element.GridRowHeight == 1)
                {
                    columnSearchOrder.Add(0);
                }
                columnSearchOrder.AddRange(Enumerable.Range(1, Constants.FUNCTIONAL_DIAGRAM_COLUMNS - 2));

                // GetNextAvailableRow moves row only when it finds a free cell, and the search
                // then stops, so each column is searched from row 0.
                int row = 0;
                foreach (int col in columnSearchOrder)
                {
                    if (newPage.GetNextAvailableRow(col, element.GridRowHeight, ref row))
                    {
                        newPlacement = new GridPlacement(newPage, row, col);
                        break;
                    }
                }
            }

            // Changes go onto a copy and are applied in one call at the end, so the element is
            // never seen half-moved.
            Model.Property.Owner newProperties = element.Properties.CreateCopy();

            // With no free cell the location stays as it was, yet the reference changes below
            // still apply.
            if (newPlacement != null)
            {
                newProperties.MasterLocation.Value = newPlacement;
            }

            if (hasIncomingConnections)
            {
                GridPlacement referenceToRemove = newProperties.ReferenceLocations.Value.FirstOrDefault(rgp => rgp.Page == newPlacement.Page);
                newProperties.ReferenceLocations.Value.Remove(referenceToRemove);
            }
            if (hasOutgoingConnections)
            {
                newProperties.ReferenceLocations.Value.Add(oldGridPlacement);
            }

            project.UpdateElementProperties(element, newProperties);
        }

        /// <summary>
        /// An element with any connected input may only stay on its current page.
        /// </summary>
        protected static IEnumerable<CALVAVO.Model.Functional.Page> ValidPagesForElement(Project project, CALVAVO.Model.Element.Base element)
        {
            if (element.Properties.InputNodes.Any(inNode => inNode.ConnectedSourcesCount > 0))
            {
                return new[] { element.Properties.MasterLocation.Value.Page };
            }

            int row = 0;
            // A page qualifies if column 0 has one free row; each page is searched from row 0.
            Func<Model.Functional.Page, bool> searchFunction = page =>
            {
                row = 0;
                return page.GetNextAvailableRow(0, 1, ref row);
            };

            var gridToTest = project.FunctionalPages.Where(searchFunction);
            var elementReferences = project.FunctionalPages.Where(page => page.HasElementEntry(element) || page.HasReferenceEntry(element.Properties.OutputNodePrimary));
            // Pages that already hold the element or a reference to its output are kept even when
            // full; the result follows project page order.
            var availablePages = gridToTest.Union(elementReferences)
                      .Distinct()
                      .OrderBy(page => project.FunctionalPages.IndexOf(page))
                      .ToArray();//ToArray is necessary to avoid "Collection was modified" errors with the ComboBox

            return availablePages;
        }
    }
}
