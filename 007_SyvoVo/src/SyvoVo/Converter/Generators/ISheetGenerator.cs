using BelviVel;
using System.Collections.Generic;
using System.IO;
using Vis.Lotse.SymConSchemas;

namespace SyvoVo.Converter.Generators
{
    using SyvoVo.Converter.Renderers;
    using System;

    /// <summary>
    /// Defines an interface for a sheet generator.
    /// </summary>
    public interface ISheetGenerator
    {
        /// <summary>
        /// Defines the value indicating whether it is allowed to replace already existing sheets or not. 
        /// </summary>
        bool OverwriteExistingSheet
        {
            get;

            set;
        } // OverwrietExisting


        /// <summary>
        /// Generates all available data.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="buildings">Defines the available buildings.</param>
        void Generate(DirectoryInfo outputDirectory, EldalorDocContainer buildings);


        /// <summary>
        /// Generates all data of one building.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="buildings">Defines the available buildings.</param>
        /// <param name="building">Defines the building to generate.</param>
        /// <param name="generateBuildingListInLevelList">Defines whether to generation a list of all buildings inside the level liste.</param>
        void Generate(DirectoryInfo outputDirectory, EldalorDocContainer buildings, EldalorDocBuilding building, bool generateBuildingListInLevelList);


        /// <summary>
        /// Generates a level sheet.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="levels">Defines all available levels of the building.</param>
        /// <param name="level">Defines the current level.</param>
        void Generate(DirectoryInfo outputDirectory, EldalorDocContainer levels, EldalorDocLevel level);


        /// <summary>
        /// Gerneates a room sheet.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="building">The building.</param>
        /// <param name="level">The level.</param>
        /// <param name="room">The room.</param>
        /// <param name="jumpBackToLevel">If TRUE the back link will jump to the level sheet instead of toggeling between room sheets.</param>
        void Generate(DirectoryInfo outputDirectory, EldalorDocBuilding building, EldalorDocLevel level, EldalorDocRoom room, bool jumpBackToLevel);


        /// <summary>
        /// Generates a control group sheet.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="building">The building.</param>
        /// <param name="level">The level.</param>
        /// <param name="room">The room.</param>
        /// <param name="controlGroup">The control group.</param>
        /// <param name="jumpBackToLevel">If TRUE the back link will jump to the level sheet instead of toggeling between room sheets.</param>
        void Generate(DirectoryInfo outputDirectory, EldalorDocBuilding building, EldalorDocLevel level, EldalorDocRoom room, EldalorDocControlGroup controlGroup, bool jumpBackToLevel);


        /// <summary>
        /// Generates a function sheet.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="function">The function to write.</param>
        void Generate(DirectoryInfo outputDirectory, EldalorDocBase function);


        /// <summary>
        /// Generates a center sheet.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="function">The function to write.</param>
        /// <param name="controls">Available information for the favorites.</param>
        /// <param name="usedForFavoritesSheet">Defines whether the values are used by a favorite sheet.</param>
        void Generate(DirectoryInfo outputDirectory, EldalorDocContainer function, IList<EldalorDocBase> controls, bool usedForFavoritesSheet);


        /// <summary>
        /// Generates a functions overview list.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        /// <param name="function">The function to write.</param>
        /// <param name="controlsCol0">Available information for the folowing two teritiary lists.</param>
        void GenerateForFunc(DirectoryInfo outputDirectory, EldalorDocContainer function, IList<Pair<GenericRendererInfo, GenericRendererInfo>> controlsCol0);


        /// <summary>
        /// Generates the SheetTemplates.
        /// </summary>
        /// <param name="outputDirectory">The directory to write to.</param>
        void Generate(DirectoryInfo outputDirectory);
    } // interface ISheetGenerator
} // namespace SyvoVo.Converter.Generators
